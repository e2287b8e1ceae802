/*
 * Drives the material sum adjustment windows through their real WinForms message loop. Ui.Run
 * starts a window on an STA thread and feeds it timed steps; each step waits until its form is
 * ready, acts on it, and may open a modal box that a later step closes. ListTests start the
 * program from its entry point and work the list window and its toolbar. QcTests show the query
 * condition window on its own with a service reading the data file beside the tests. Parallel runs
 * are switched off for the assembly because the open-form list, the static service and the static
 * scheme table are shared by the whole process.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;
using ZENLEREX.Win.Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENLEREX.Client.Chhs.Tests
{
    internal static class Ui
    {
        //在 STA 线程上运行 start，计时器在其（模态）消息循环中依次执行各步：false 为未就绪，稍后再试；最后一步之后窗口须关闭
        public static void Run(Action start, params Func<bool>[] steps)
        {
            // error keeps the first failure, next is the step to try, and tries counts not-ready
            // ticks over the whole run, not per step.
            Exception error = null;
            int next = 0, tries = 0;
            Action schedule = null;
            // Each tick uses a one-shot 50 ms timer, and the next tick is scheduled before the
            // step runs: a step that opens a modal box blocks in that box's message loop, where
            // the pending timer still fires and lets the following step handle the box.
            schedule = delegate
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    timer.Dispose();
                    int step = next;
                    // Moved on before the step runs, so a tick nested in a modal loop this step
                    // opened goes to the following step; it is set back if this step was not
                    // ready.
                    next = Math.Min(step + 1, steps.Length);
                    if (error == null)
                        schedule();
                    try
                    {
                        // Past the last step nothing runs, and ticks just count tries until the
                        // window closes and the thread ends.
                        if (step < steps.Length && steps[step]())
                            return;
                        next = step;
                        // 200 not-ready ticks, at least ten seconds, end the run with a timeout
                        // naming the stuck step, or saying the window never closed.
                        if (++tries > 200)
                            throw new TimeoutException(step < steps.Length ? "第 " + step + " 步未就绪" : "窗口未关闭");
                    }
                    catch (Exception ex)
                    {
                        // A failure closes all open forms, newest first, which unwinds start and
                        // ends the thread; once error is set no tick is scheduled.
                        error = error ?? ex;
                        foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                            form.Close();
                    }
                };
                timer.Start();
            };
            // The first timer is made before start on this same thread, because a WinForms timer
            // fires only in its own thread's message loop, which start enters when it shows its
            // window.
            Thread thread = new Thread(delegate()
            {
                schedule();
                start();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Beyond rethrowing the first failure, next must equal the step count, so a window
            // that closed before every step ran fails the test.
            Assert.True(thread.Join(60000));
            if (error != null)
                throw new Exception(error.Message, error);
            Assert.Equal(steps.Length, next);
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        //步骤：窗体显示着（列表之上无查询条件窗口）时操作它和它的网格
        public static Func<bool> On<T>(Action<T, C1FlexGrid> act) where T : Form
        {
            // Not ready while the form is missing, hidden or without its grid, or, for the list,
            // while the query window is open over it.
            return delegate
            {
                T form = Open<T>();
                Control[] grids = form == null ? new Control[0] : form.Controls.Find(form is Chhs_MaterialSumAdjustQc ? "Grid" : "gridQuery1", true);
                if (grids.Length == 0 || !form.Visible || (form is Chhs_MaterialSumAdjustList && Open<Chhs_MaterialSumAdjustQc>() != null))
                    return false;
                act(form, (C1FlexGrid)grids[0]);
                return true;
            };
        }

        //关闭提示框，返回其文字
        public static string Message()
        {
            // Reads the text from the box's private msgbox_text field by reflection, so it depends
            // on a WinForms build with that type and field; null when no box is open keeps a step
            // using it not ready.
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null)
                return null;
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Close();
            return text;
        }

        public static void Raise(Control control, string method, object e)
        {
            // Calls the non-public instance method of that name with one argument, so protected
            // handlers such as OnMouseDown or WndProc run as if the system had sent the event.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        //点击单元格：固定列宽 20，其余列宽 100
        public static void Click(C1FlexGrid grid, int row, string colName)
        {
            // The point is the middle of the column, 9 pixels into the row: column 2, row 3, row
            // height 20 give x = 20 + 100 + 50 = 170 and y = 60 + 9 = 69; row 0 lands in the first
            // fixed row.
            int col = grid.Cols.IndexOf(grid.Cols[colName]);
            Raise(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20 + 100 * (col - 1) + 50, row * grid.Rows.DefaultSize + 9, 0));
            Raise(grid, "OnClick", EventArgs.Empty);
        }

        public static string[] Column(C1FlexGrid grid, string colName, bool ticked = false)
        {
            // Only data rows count; with ticked, only rows whose Select cell is the boolean true,
            // so null or DBNull count as unticked.
            return Enumerable.Range(grid.Rows.Fixed, grid.Rows.Count - grid.Rows.Fixed)
                .Where(row => !ticked || true.Equals(grid[row, "Select"])).Select(row => Convert.ToString(grid[row, colName])).ToArray();
        }

        //步骤：点击使勾选的仓库恰为 codes，再按确定
        public static Func<bool> Query(params string[] codes)
        {
            return On<Chhs_MaterialSumAdjustQc>((qc, grid) =>
            {
                Tick(grid, codes);
                ((Button)qc.FindControl("OkButton")).PerformClick();
            });
        }

        public static void Tick(C1FlexGrid grid, params string[] codes)
        {
            // Clicks only where the tick differs from whether the row's code is in codes, so
            // exactly codes ends up ticked; no codes clears every tick.
            for (int row = grid.Rows.Fixed; row < grid.Rows.Count; row++)
                if (true.Equals(grid[row, "Select"]) != codes.Contains(grid[row, "WareHouseCode"]))
                    Click(grid, row, "Select");
        }
    }

    //从程序入口起，服务器替身读程序目录下的数据文件
    public class ListTests
    {
        private static void Start(params Func<bool>[] steps)
        {
            Ui.Run(() => Program.Main(new string[0]), steps);
        }

        private static Func<bool> OnList(Action<Chhs_MaterialSumAdjustList, C1FlexGrid> act)
        {
            return Ui.On(act);
        }

        private static void Press(Form list, string text)
        {
            // A button text that no button has makes First throw.
            ToolBar toolBar = (ToolBar)list.Controls.Find("toolBarBase", true)[0];
            Ui.Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBar.Buttons.Cast<ToolBarButton>().First(b => b.Text == text)));
        }

        [Fact]
        public void StartListsRowsWithoutStockButWithMoneyOfTickedWareHouses()
        {
            Start(Ui.Query("01", "02"), OnList((list, grid) =>
            {
                Assert.Equal(new[] { "M002", "M003", "M103" }, Ui.Column(grid, "MaterialCode"));
                Assert.Equal("期末金额", grid.Cols["EndMoney"].Caption);
                Control condition = list.Controls.Find("QueryCondition", true)[0];
                Assert.True(condition.Visible);
                Assert.Equal("仓库编码：01,02", condition.Text);
                list.Close();
            }));
        }

        [Fact]
        public void QueryAgainShowsLastTicksAndListsTheNewChoice()
        {
            // Pressing 查询 reopens the query window, which shows the last saved ticks 01 and 02
            // before the new choice 03.
            Start(Ui.Query("01", "02"),
                OnList((list, grid) => Press(list, "查询")),
                Ui.On<Chhs_MaterialSumAdjustQc>((qc, grid) => Assert.Equal(new[] { "01", "02" }, Ui.Column(grid, "WareHouseCode", true))),
                Ui.Query("03"),
                OnList((list, grid) =>
                {
                    Assert.Equal(new[] { "M201" }, Ui.Column(grid, "MaterialCode"));
                    Assert.Equal("仓库编码：03", list.Controls.Find("QueryCondition", true)[0].Text);
                    list.Close();
                }));
        }

        [Fact]
        public void RefreshShowsWhatTheServerHoldsNow()
        {
            Start(Ui.Query("01", "02"), OnList((list, grid) =>
            {
                // Subtracts 36.50 from the money of 01/M002 directly on the server; after 刷新
                // queries again M002 is expected gone, since the list keeps only rows with nonzero
                // money.
                DataSet dsIn = new AccessDataSet().CreatInDataSet("Chhs_MaterialSumAdjust_Adjusting"), dsOut;
                DataTable dtCondition = dsIn.Tables.Add("TempCondition");
                foreach (string column in new[] { "WareHouseCode", "MaterialCode", "EndMoney" })
                    dtCondition.Columns.Add(column);
                dtCondition.Rows.Add("01", "M002", "36.50");
                Assert.True(StaticVariable.sZENLEREXWebService.Execute(dsIn, out dsOut));
                Press(list, "刷新");
                Assert.Equal(new[] { "M003", "M103" }, Ui.Column(grid, "MaterialCode"));
                list.Close();
            }));
        }

        [Fact]
        public void SelectAllAndSelectNone()
        {
            Start(Ui.Query("01", "02"), OnList((list, grid) =>
            {
                Press(list, "全选");
                Assert.Equal(new[] { "M002", "M003", "M103" }, Ui.Column(grid, "MaterialCode", true));
                Press(list, "全消");
                Assert.Empty(Ui.Column(grid, "MaterialCode", true));
                list.Close();
            }));
        }

        [Fact]
        public void ClickInSelectColumnTogglesThatRowOnly()
        {
            Start(Ui.Query("01", "02"), OnList((list, grid) =>
            {
                // Row 0 is the fixed row, so only the click in row 2's Select cell toggles
                // anything, and the second one unticks it.
                Ui.Click(grid, 2, "Select");
                Ui.Click(grid, 1, "MaterialCode");
                Ui.Click(grid, 0, "Select");
                Assert.Equal(new[] { "M003" }, Ui.Column(grid, "MaterialCode", true));
                Ui.Click(grid, 2, "Select");
                Assert.Empty(Ui.Column(grid, "MaterialCode", true));
                list.Close();
            }));
        }

        [Fact]
        public void AdjustClearsTickedRowsAndReportsWhatFails()
        {
            string message = null;
            // Ready once a message box is open; it runs in the nested loop of the box that the
            // previous step's Press opened, and closing the box lets that Press return.
            Func<bool> read = () => (message = Ui.Message()) != null;
            Start(Ui.Query("01", "02"),
                OnList((list, grid) => Press(list, "调整")),
                read,
                OnList((list, grid) =>
                {
                    Assert.Equal("请先选择要调整的记录！", message);
                    Ui.Click(grid, 1, "Select");
                    Ui.Click(grid, 3, "Select");
                    Press(list, "调整");
                }),
                read,
                OnList((list, grid) =>
                {
                    Assert.Equal("调整完毕！", message);
                    Assert.Equal(new[] { "M003" }, Ui.Column(grid, "MaterialCode"));
                    // The renamed material has no ledger on the server, so the adjustment fails
                    // and its message names X9.
                    grid[1, "MaterialCode"] = "X9";
                    Ui.Click(grid, 1, "Select");
                    Press(list, "调整");
                }),
                read,
                OnList((list, grid) =>
                {
                    Assert.Contains("X9", message);
                    list.Close();
                }));
        }

        [Fact]
        public void ExitAndEscapeCloseTheWindow()
        {
            // Each Start returns only after the list closes, so a button or key that does not
            // close it ends in a timeout.
            Start(Ui.Query("01"), OnList((list, grid) => Press(list, "退出")));
            Start(Ui.Query("01"), OnList((list, grid) =>
            {
                //Esc 键（WM_KEYDOWN）到达有焦点的网格
                grid.Focus();
                Ui.Raise(grid, "WndProc", Message.Create(grid.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero));
            }));
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        [Fact]
        public void HelpSendsAKeyToTheWindow()
        {
            //SendKeys 发往有输入焦点的窗口，如窗口管理器那样给列表窗口焦点；Mono 的键盘表没有 F1，该键以别的键码到达
            bool key = false;
            Start(Ui.Query("01"),
                OnList((list, grid) =>
                {
                    // A null name opens the display named by DISPLAY; focus goes to the list
                    // window with RevertToParent and CurrentTime, then the connection is closed.
                    IntPtr display = XOpenDisplay(IntPtr.Zero);
                    XSetInputFocus(display, list.Handle, 2, IntPtr.Zero);
                    XCloseDisplay(display);
                    // Attached before 帮助 is pressed; the last step stays not ready until a key
                    // arrives, then closes the list through an On step called directly.
                    list.KeyDown += (sender, e) => key = true;
                }),
                OnList((list, grid) => Press(list, "帮助")),
                () => key && OnList((list, grid) => list.Close())());
        }
    }

    //查询条件窗口如列表窗口那样模态打开
    public class QcTests
    {
        public QcTests()
        {
            // xUnit makes a new instance per test, so each test gets a fresh service; the static
            // scheme table keeps earlier tests' saves, so tests first save the ticks they later
            // expect.
            StaticVariable.sZENLEREXWebService = new ZENLEREXWebService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENLEREXData.xml"));
        }

        private static Chhs_MaterialSumAdjustQc Open(params Func<bool>[] steps)
        {
            Chhs_MaterialSumAdjustQc qc = null;
            // Returned after ShowDialog ends, so its results can be read once it is closed.
            Ui.Run(() => (qc = new Chhs_MaterialSumAdjustQc()).ShowDialog(), steps);
            return qc;
        }

        private static Func<bool> OnQc(Action<Chhs_MaterialSumAdjustQc, C1FlexGrid> act)
        {
            return Ui.On(act);
        }

        private static void Press(Chhs_MaterialSumAdjustQc qc, string name)
        {
            ((Button)qc.FindControl(name)).PerformClick();
        }

        [Fact]
        public void ListsWareHousesAndTicksTheLastChoiceAgain()
        {
            Open(Ui.Query("01", "03"));
            Open(OnQc((qc, grid) =>
            {
                Assert.Equal(new[] { "01", "02", "03" }, Ui.Column(grid, "WareHouseCode"));
                Assert.Equal(new[] { "原料仓", "成品仓", "辅料仓" }, Ui.Column(grid, "WareHouseName"));
                Assert.Equal(new[] { "01", "03" }, Ui.Column(grid, "WareHouseCode", true));
                qc.Close();
            }));
        }

        [Fact]
        public void SelectAllAndClearAll()
        {
            Open(OnQc((qc, grid) =>
            {
                Press(qc, "AllSelectButton");
                Assert.Equal(new[] { "01", "02", "03" }, Ui.Column(grid, "WareHouseCode", true));
                Press(qc, "AllClearButton");
                Assert.Empty(Ui.Column(grid, "WareHouseCode", true));
                qc.Close();
            }));
        }

        [Fact]
        public void OkBuildsConditionAndTitleOrWarnsWhenNothingIsTicked()
        {
            string message = null;
            Chhs_MaterialSumAdjustQc result = Open(
                OnQc((qc, grid) =>
                {
                    // No codes clears every tick, so OK warns and QueryCondition stays null on
                    // this new form.
                    Ui.Tick(grid);
                    Press(qc, "OkButton");
                }),
                () => (message = Ui.Message()) != null,
                OnQc((qc, grid) =>
                {
                    Assert.Equal("请选择仓库编码！", message);
                    Assert.Null(qc.QueryCondition);
                }),
                Ui.Query("01", "03"));
            Assert.Equal("WareHouseCode IN ('01','03')", result.QueryCondition.Tables["QueryCondition"].Rows[0]["Condition"]);
            Assert.Equal("仓库编码：01,03", result.TitleCondition);
            // A GridInput named Grid is put on a new form before it is shown, and ticking 02 must
            // still give the title for 02.
            Ui.Run(delegate { result = new Chhs_MaterialSumAdjustQc(); result.Controls.Add(new ZENLEREX.Win.UserControl.GridInput { Name = "Grid" }); result.ShowDialog(); }, Ui.Query("02"));
            Assert.Equal("仓库编码：02", result.TitleCondition);
        }

        [Fact]
        public void DefaultPutsTheSchemeBack()
        {
            // Saves 02 under whatever scheme is current, so the next window loads it and
            // DefaultButton puts 02 back over 01 and 03.
            Open(Ui.Query("02"));
            Open(OnQc((qc, grid) =>
            {
                Ui.Tick(grid, "01", "03");
                Press(qc, "DefaultButton");
                Assert.Equal(new[] { "02" }, Ui.Column(grid, "WareHouseCode", true));
                qc.Close();
            }));
        }

        [Fact]
        public void SchemeIsSavedByOkAndPickedAgain()
        {
            // A typed name saves the ticks under it and moves it last, so the third window starts
            // on 乙方案 with 03.
            Open(OnQc((qc, grid) => qc.FindControl("SchemeName").Text = "甲方案"), Ui.Query("01"));
            Open(OnQc((qc, grid) => qc.FindControl("SchemeName").Text = "乙方案"), Ui.Query("03"));
            bool raised = false;
            Open(OnQc((qc, grid) =>
            {
                ComboBox schemeName = (ComboBox)qc.FindControl("SchemeName");
                Assert.Equal("乙方案", schemeName.Text);
                Assert.Equal(new[] { "03" }, Ui.Column(grid, "WareHouseCode", true));
                qc.OnSchemeNameSelectedIndexChanged += delegate { raised = true; };
                // SelectedIndexChanged fires at once, restoring 甲方案's tick 01 and raising the
                // event before the asserts.
                schemeName.SelectedIndex = schemeName.Items.IndexOf("甲方案");
                Assert.True(raised);
                Assert.Equal(new[] { "01" }, Ui.Column(grid, "WareHouseCode", true));
                qc.Close();
            }));
        }
    }
}
