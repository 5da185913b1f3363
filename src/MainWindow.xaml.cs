/*
 * Reconciles a bank statement against an enterprise ledger. Each side's file is loaded into an
 * ObservableCollection of BaseData rows shown in a DataGrid; Excel sheets are read through COM
 * automation and first exported to a temporary tmp.csv, and text and CSV files are split directly.
 * The user then enters a row range, amount columns (one signed column, or separate debit and
 * credit columns) and optional key columns. TextChanged handlers reload data when a path or
 * separator changes, and they re-run the NoHope checks in IsStartEnable to decide whether btnStart
 * is enabled. btnStart_Click turns each chosen row into a TradeRecord and pairs each bank record
 * with the first equal, still unmatched enterprise record under a shared mark number. It then
 * writes text reports that GenarateExcelFromTXT converts into workbooks in a new desktop folder;
 * changing a path or sheet empties the row and column boxes, and changing a separator empties the
 * column boxes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace AccountsMatcher
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Resolved once from the Excel ProgID. Type.GetTypeFromProgID returns null when that
        /// ProgID is not registered, and txt_GotKeyboardFocus tests for that null to add the
        /// no-Excel note to its hint text.
        /// </summary>
        Type ExcelApplication = Type.GetTypeFromProgID("Excel.Application");
        /// <summary>
        /// Bank rows, one BaseData per non-blank input line. SetBindings makes this exact instance
        /// the bank grid's ItemsSource, so every loader clears and refills it in place rather than
        /// assigning a new collection. btnStart_Click indexes it by 0-based row.
        /// </summary>
        ObservableCollection<BaseData> SBank = new ObservableCollection<BaseData>();
        /// <summary>
        /// Enterprise rows, handled exactly like SBank and bound to the enterprise grid.
        /// </summary>
        ObservableCollection<BaseData> SEnterPrise = new ObservableCollection<BaseData>();
        /// <summary>
        /// One dialog serves both file pickers. Its filter list is chosen in the constructor,
        /// depending on whether Excel could be started.
        /// </summary>
        Microsoft.Win32.OpenFileDialog SelectDia = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Late-bound Excel instance created in the constructor; it stays null when creation fails.
        /// Every Excel path either tests it for null or lets a call on null throw into a catch. It
        /// is shared by sheet listing, sheet export and report conversion, and Window_Closing
        /// closes its workbooks and quits it.
        /// </summary>
        dynamic ExcelApp;

        public MainWindow()
        {
            // The resets and event hookups below use controls created from the XAML, so this call
            // has to come first.
            InitializeComponent();

            // The resets run before any handler is attached. The placeholder texts and cleared
            // boxes they set therefore trigger none of the TextChanged logic yet.
            ResetBank();
            ResetEnterprise();

            //输入文本
            txtAccBank.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            // Every input box shares one handler per event, and each handler switches on the
            // sender's Name. A box whose name is not listed in a handler's cases falls into that
            // handler's default branch.
            txtAccEnterprise.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtColBank.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtColEnterprise.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtColBank_mCr.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtColBank_mDr.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtColEnterprise_mCr.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtColEnterprise_mDr.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtStartRowBank.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtStartRowEnterprise.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtFinalRowBank.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtFinalRowEnterprise.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtIDBank.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtIDEnterprise.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtSeperatorBank.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);
            txtSeperatorEnterprise.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_GotKeyboardFocus);

            // The two separator boxes are left out of this list, so the space bar still works
            // there. GetSeperatorsFromString gives a typed space special treatment, adding a tab
            // alongside it.
            txtAccBank.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtAccEnterprise.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtColBank.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtColEnterprise.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtColBank_mCr.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtColBank_mDr.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtColEnterprise_mCr.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtColEnterprise_mDr.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtStartRowBank.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtStartRowEnterprise.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtFinalRowBank.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtFinalRowEnterprise.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtIDBank.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
            txtIDEnterprise.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);

            // The separator boxes are hooked here too, but txt_PreviewTextInput's default branch
            // lets all of their input through.
            txtAccBank.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtAccEnterprise.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtColBank.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtColEnterprise.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtColBank_mCr.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtColBank_mDr.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtColEnterprise_mCr.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtColEnterprise_mDr.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtStartRowBank.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtStartRowEnterprise.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtFinalRowBank.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtFinalRowEnterprise.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtIDBank.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtIDEnterprise.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtSeperatorBank.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);
            txtSeperatorEnterprise.PreviewTextInput += new TextCompositionEventHandler(txt_PreviewTextInput);

            // TextChanged drives the workflow: a path box reloads its file, a separator box
            // re-splits the text file, and every other box recomputes whether btnStart is enabled.
            txtAccBank.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtAccEnterprise.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtColBank.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtColEnterprise.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtColBank_mCr.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtColBank_mDr.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtColEnterprise_mCr.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtColEnterprise_mDr.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtStartRowBank.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtStartRowEnterprise.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtFinalRowBank.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtFinalRowEnterprise.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtIDBank.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtIDEnterprise.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtSeperatorBank.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            txtSeperatorEnterprise.TextChanged += new TextChangedEventHandler(txt_TextChanged);

            // This validation only writes messages to txtException. It never sets e.Handled, so
            // leaving a box with a bad value is not prevented.
            txtAccBank.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtAccEnterprise.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtColBank.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtColEnterprise.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtColBank_mCr.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtColBank_mDr.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtColEnterprise_mCr.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtColEnterprise_mDr.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtStartRowBank.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtStartRowEnterprise.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtFinalRowBank.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtFinalRowEnterprise.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtIDBank.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);
            txtIDEnterprise.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_PreviewLostKeyboardFocus);

            // Only the path, ID and separator boxes get their grey italic placeholder back when
            // left empty. Row and column boxes simply stay blank.
            txtAccBank.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_LostKeyboardFocus);
            txtAccEnterprise.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_LostKeyboardFocus);
            txtIDBank.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_LostKeyboardFocus);
            txtIDEnterprise.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_LostKeyboardFocus);
            txtSeperatorBank.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_LostKeyboardFocus);
            txtSeperatorEnterprise.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txt_LostKeyboardFocus);

            //下拉列表
            cmbSheetsBank.SelectionChanged += new SelectionChangedEventHandler(cmb_SelectionChanged);
            cmbSheetsEnterprise.SelectionChanged += new SelectionChangedEventHandler(cmb_SelectionChanged);

            //数据浏览
            datViewBank.AutoGeneratedColumns += new EventHandler(datView_AutoGeneratedColumns);
            datViewEnterprise.AutoGeneratedColumns += new EventHandler(datView_AutoGeneratedColumns);

            //打开文件对话框
            SelectDia.Multiselect = false;
            SelectDia.Title = "选择数据文件";

            //检测Excel组件
            try
            {
                // If ExcelApplication is null or Excel cannot start, this throws. The catch then
                // offers text and CSV files only, and ExcelApp stays null.
                ExcelApp = Activator.CreateInstance(ExcelApplication);
                // Alerts stay off for the whole session; Window_Closing turns them back on before
                // quitting Excel.
                ExcelApp.DisplayAlerts = false;
                SelectDia.Filter = "Excel文件|*.xls;*.xlsx|文本文件|*.txt|CSV文件|*.csv|支持的文件|*.xls;*.xlsx;*.txt;*.csv";
                // FilterIndex is 1-based, so 4 selects the fourth description/pattern pair, which
                // is the combined list of all supported extensions.
                SelectDia.FilterIndex = 4;
            }
            catch
            {
                SelectDia.Filter = "文本文件|*.txt|CSV文件|*.csv|支持的文件|*.txt;*.csv";
                // Without Excel only three pairs exist, so the combined entry is number 3.
                SelectDia.FilterIndex = 3;
            }

            // Bindings come last, once all controls and both collections are in place.
            SetBindings();
        }

        void datView_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Header i is the column's 0-based position, and the numbers typed into the column
            // boxes refer to these headers. SetDataSource_txt then hides the positions above the
            // widest row's field count; for example, rows of 5 fields leave headers 0 to 5
            // visible.
            DataGrid dg = sender as DataGrid;
            for (int i = 0; i < dg.Columns.Count; i++)
            {
                dg.Columns[i].Header = i;
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        void SetBindings()
        {
            //设置数据浏览的ItemsSource
            Binding bindBank = new Binding();
            // The grids keep the same collection instances for the whole session. Because
            // ObservableCollection reports Clear and Add, clearing and refilling is enough to
            // refresh the grid.
            bindBank.Source = SBank;
            bindBank.Mode = BindingMode.OneWay;
            bindBank.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            datViewBank.SetBinding(DataGrid.ItemsSourceProperty, bindBank);

            Binding bindEnterprise = new Binding();
            bindEnterprise.Source = SEnterPrise;
            bindEnterprise.Mode = BindingMode.OneWay;
            bindEnterprise.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            datViewEnterprise.SetBinding(DataGrid.ItemsSourceProperty, bindEnterprise);

            //设置数据浏览的HeaderVisibility
            Binding bindBank_ptv = new Binding();
            // HeadersVisibility follows the grid's own HasItems through CVHeader. Column headers
            // show only while rows are loaded, and no headers show at all when the grid is empty.
            bindBank_ptv.Source = datViewBank;
            bindBank_ptv.Path = new PropertyPath("HasItems");
            bindBank_ptv.Mode = BindingMode.OneWay;
            bindBank_ptv.Converter = new CVHeader();
            bindBank_ptv.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            datViewBank.SetBinding(DataGrid.HeadersVisibilityProperty, bindBank_ptv);

            Binding bindEnterprise_ptv = new Binding();
            bindEnterprise_ptv.Source = datViewEnterprise;
            bindEnterprise_ptv.Path = new PropertyPath("HasItems");
            bindEnterprise_ptv.Mode = BindingMode.OneWay;
            bindEnterprise_ptv.Converter = new CVHeader();
            bindEnterprise_ptv.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            datViewEnterprise.SetBinding(DataGrid.HeadersVisibilityProperty, bindEnterprise_ptv);

            Binding bindBank_stp = new Binding();
            // Each money panel is enabled by its own radio button through CVStacPanelIsEnable,
            // which maps an unset IsChecked to false. The single-column panel follows
            // rdbDRSameCol*, and the debit/credit panel follows rdbDRNoSameCol*.
            bindBank_stp.Source = rdbDRSameColBank;
            bindBank_stp.Path = new PropertyPath("IsChecked");
            bindBank_stp.Mode = BindingMode.OneWay;
            bindBank_stp.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindBank_stp.Converter = new CVStacPanelIsEnable();
            stpMoneyBank.SetBinding(StackPanel.IsEnabledProperty, bindBank_stp);

            Binding bindBank_m = new Binding();
            bindBank_m.Source = rdbDRNoSameColBank;
            bindBank_m.Path = new PropertyPath("IsChecked");
            bindBank_m.Mode = BindingMode.OneWay;
            bindBank_m.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindBank_m.Converter = new CVStacPanelIsEnable();
            stpMoneyBank_m.SetBinding(StackPanel.IsEnabledProperty, bindBank_m);

            Binding bindEnterprise_stp = new Binding();
            bindEnterprise_stp.Source = rdbDRSameColEnterprise;
            bindEnterprise_stp.Path = new PropertyPath("IsChecked");
            bindEnterprise_stp.Mode = BindingMode.OneWay;
            bindEnterprise_stp.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindEnterprise_stp.Converter = new CVStacPanelIsEnable();
            stpMoneyColEnterprise.SetBinding(StackPanel.IsEnabledProperty, bindEnterprise_stp);

            Binding bindEnterprise_m = new Binding();
            bindEnterprise_m.Source = rdbDRNoSameColEnterprise;
            bindEnterprise_m.Path = new PropertyPath("IsChecked");
            bindEnterprise_m.Mode = BindingMode.OneWay;
            bindEnterprise_m.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindEnterprise_m.Converter = new CVStacPanelIsEnable();
            stpMoneyColEnterprise_m.SetBinding(StackPanel.IsEnabledProperty, bindEnterprise_m);

            Binding bindBank_txt = new Binding();
            // These bindings never copy a value: CVTXTClear returns an empty string for any input.
            // So every change of the radio's IsChecked, in either direction, empties the linked
            // column boxes. When those boxes held text, that change raises TextChanged, which
            // recomputes btnStart.
            bindBank_txt.Source = rdbDRSameColBank;
            bindBank_txt.Path = new PropertyPath("IsChecked");
            bindBank_txt.Mode = BindingMode.OneWay;
            bindBank_txt.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindBank_txt.Converter = new CVTXTClear();
            txtColBank.SetBinding(TextBox.TextProperty, bindBank_txt);

            Binding bindBank_txt_m = new Binding();
            bindBank_txt_m.Source = rdbDRNoSameColBank;
            bindBank_txt_m.Path = new PropertyPath("IsChecked");
            bindBank_txt_m.Mode = BindingMode.OneWay;
            bindBank_txt_m.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindBank_txt_m.Converter = new CVTXTClear();
            txtColBank_mCr.SetBinding(TextBox.TextProperty, bindBank_txt_m);
            txtColBank_mDr.SetBinding(TextBox.TextProperty, bindBank_txt_m);

            Binding bindEnterprise_txt = new Binding();
            bindEnterprise_txt.Source = rdbDRSameColEnterprise;
            bindEnterprise_txt.Path = new PropertyPath("IsChecked");
            bindEnterprise_txt.Mode = BindingMode.OneWay;
            bindEnterprise_txt.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindEnterprise_txt.Converter = new CVTXTClear();
            txtColEnterprise.SetBinding(TextBox.TextProperty, bindEnterprise_txt);

            Binding bindEnterprise_txt_m = new Binding();
            bindEnterprise_txt_m.Source = rdbDRNoSameColEnterprise;
            bindEnterprise_txt_m.Path = new PropertyPath("IsChecked");
            bindEnterprise_txt_m.Mode = BindingMode.OneWay;
            bindEnterprise_txt_m.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindEnterprise_txt_m.Converter = new CVTXTClear();
            txtColEnterprise_mCr.SetBinding(TextBox.TextProperty, bindEnterprise_txt_m);
            txtColEnterprise_mDr.SetBinding(TextBox.TextProperty, bindEnterprise_txt_m);
        }

        void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows the space key before it reaches any hooked box. The path boxes are hooked
            // too, so a space cannot be typed into a path from the keyboard; the file dialog sets
            // Text directly instead.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        void txt_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The cast relies on the constructor hooking only TextBoxes to this handler.
            TextBox txt = sender as TextBox;

            switch (txt.Name)
            {
                case "txtAccBank":
                case "txtAccEnterprise":
                    if (ExcelApplication == null)
                    {
                        txtInformation.Text = "请关闭银行账单文件和企业账目文件后使用本程序。\n本机未安装Excel或加载失败，无法支持Excel文件格式。";
                    }
                    else
                    {
                        txtInformation.Text = "请关闭银行账单文件和企业账目文件后使用本程序。";
                    }
                    // This prefix marks the path placeholder set by txt_LostKeyboardFocus. Only
                    // then is the box emptied and restyled; a real path is selected whole instead,
                    // so typing replaces it.
                    if (txt.Text.StartsWith("文件路径，"))
                    {
                        // Clearing raises TextChanged, which resets this side. An empty path is no
                        // existing file, so nothing is loaded.
                        txt.Clear();
                        txt.FontStyle = FontStyles.Normal;
                        txt.Foreground = Brushes.Black;
                    }
                    else
                    {
                        txt.SelectAll();
                    }
                    break;
                case "txtSeperatorBank":
                case "txtSeperatorEnterprise":
                    txtInformation.Text = "如果有多个数据分隔符，并且包含逗号（,），用三个连续逗号（,,,）表示该逗号分隔符。";
                    if (txt.Text.StartsWith("多"))
                    {
                        // TextChanged is detached while the placeholder is removed. Otherwise the
                        // clear would run the separator branch of txt_TextChanged with empty text,
                        // which disables the column boxes and reloads the text file split on white
                        // space.
                        txt.TextChanged -= new TextChangedEventHandler(txt_TextChanged);
                        txt.Clear();
                        txt.FontStyle = FontStyles.Normal;
                        txt.Foreground = Brushes.Black;
                        txt.TextChanged += new TextChangedEventHandler(txt_TextChanged);
                    }
                    else
                    {
                        txt.SelectAll();
                    }
                    break;
                case "txtIDBank":
                case "txtIDEnterprise":
                    txtInformation.Text = "如果不指定比对列，则只要金额相等，就视为交易记录匹配；\n如果指定比对列，则仅当金额和比对列数据均相等时，才视为交易记录匹配。";
                    // Clearing the ID placeholder does raise TextChanged, but its default branch
                    // only recomputes btnStart.
                    if (txt.Text.StartsWith("多"))
                    {
                        txt.Clear();
                        txt.FontStyle = FontStyles.Normal;
                        txt.Foreground = Brushes.Black;
                    }
                    else
                    {
                        txt.SelectAll();
                    }
                    break;
                default:
                    // Row and column boxes have no placeholder, so their whole text is just
                    // selected.
                    txtInformation.Text = "参照“数据浏览”中的行、列数填写。";
                    txt.SelectAll();
                    break;
            }



        }
        #region 文本输入控制
        /// <summary>
        /// 行、列文本框仅允许输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox txt = sender as TextBox;
            uint num;
            switch (txt.Name)
            {
                case "txtStartRowBank":
                case "txtStartRowEnterprise":
                case "txtColBank":
                case "txtColEnterprise":
                case "txtColBank_mCr":
                case "txtColBank_mDr":
                case "txtColEnterprise_mCr":
                case "txtColEnterprise_mDr":
                case "txtFinalRowBank":
                case "txtFinalRowEnterprise":
                    // e.Text is the typed text, normally one character, and anything that is not
                    // an unsigned integer is refused. A 0 is also refused when the box is empty.
                    // So typing "0" into an empty box is dropped, while "10" can still be typed
                    // because the 0 follows a 1.
                    if (!uint.TryParse(e.Text, out num))
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        if (txt.Text.Length == 0 && num == 0)
                        {
                            e.Handled = true;
                        }
                    }
                    return;
                case "txtIDBank":
                case "txtIDEnterprise":
                    // ID boxes accept only digits and commas. A comma is refused as the first
                    // character or straight after another comma, and a 0 is refused where a new
                    // number would start. So "2,10" can be typed, but ",2", "2,,3" and "2,03"
                    // cannot.
                    if (!uint.TryParse(e.Text, out num))
                    {
                        if (e.Text != ",")
                        {
                            e.Handled = true;
                        }
                        else
                        {
                            if (txt.Text.Length == 0 || txt.Text.EndsWith(","))
                                e.Handled = true;
                        }
                    }
                    else
                    {
                        if ((txt.Text.Length == 0 || txt.Text.EndsWith(",")) && num == 0)
                        {
                            e.Handled = true;
                        }
                    }
                    return;
                default:
                    // Path and separator boxes land here and accept any text.
                    return;
            }
        }
        #endregion

        #region 银行账单模式或企业账目模式复位
        /// <summary>
        /// 银行账单模式复位
        /// </summary>
        void ResetBank()
        {
            // Puts the bank side back to its initial state: format controls disabled, row and
            // column boxes emptied, ID and separator boxes showing grey placeholders, and the
            // sheet list and rows cleared. txt_TextChanged calls this before loading any new bank
            // path.
            grbDataFormatBank.IsEnabled = false;

            // After construction, this assignment raises TextChanged whenever the box held other
            // text. The separator branch then enables the column boxes and reloads txtAccBank's
            // file, and the statements further down disable and clear all of that again.
            txtSeperatorBank.Text = "多个用逗号分隔";
            txtSeperatorBank.FontStyle = FontStyles.Italic;
            txtSeperatorBank.Foreground = Brushes.Gray;
            txtSeperatorBank.IsEnabled = false;

            // After construction, clearing raises TextChanged, whose default branch recomputes
            // btnStart. It ends up disabled, because NoHope fails on an empty row box.
            txtStartRowBank.Clear();
            txtStartRowBank.IsEnabled = false;
            txtFinalRowBank.Clear();
            txtFinalRowBank.IsEnabled = false;

            txtColBank.IsEnabled = false;
            txtColBank.Clear();
            txtColBank_mCr.IsEnabled = false;
            txtColBank_mCr.Clear();
            txtColBank_mDr.IsEnabled = false;
            txtColBank_mDr.Clear();

            grbSameColBank.IsEnabled = false;
            grbNotSameColBank.IsEnabled = false;

            txtIDBank.Text = "多列用逗号分隔";
            txtIDBank.FontStyle = FontStyles.Italic;
            txtIDBank.Foreground = Brushes.Gray;
            txtIDBank.IsEnabled = false;

            // Clearing the items sets SelectedIndex to -1 and raises SelectionChanged.
            // cmb_SelectionChanged returns early on -1, so no sheet is reloaded.
            cmbSheetsBank.Items.Clear();
            cmbSheetsBank.IsEnabled = false;
            // Emptying the rows empties the grid as well, so HasItems turns false and CVHeader
            // hides the headers.
            SBank.Clear();
        }

        /// <summary>
        /// 企业账目模式复位
        /// </summary>
        void ResetEnterprise()
        {
            // Same reset as ResetBank, applied to the enterprise controls and SEnterPrise.
            grbDataFormatEnterprise.IsEnabled = false;

            txtSeperatorEnterprise.Text = "多个用逗号分隔";
            txtSeperatorEnterprise.FontStyle = FontStyles.Italic;
            txtSeperatorEnterprise.Foreground = Brushes.Gray;
            txtSeperatorEnterprise.IsEnabled = false;

            txtStartRowEnterprise.Clear();
            txtStartRowEnterprise.IsEnabled = false;
            txtFinalRowEnterprise.Clear();
            txtFinalRowEnterprise.IsEnabled = false;

            txtColEnterprise.IsEnabled = false;
            txtColEnterprise.Clear();
            txtColEnterprise_mCr.IsEnabled = false;
            txtColEnterprise_mCr.Clear();
            txtColEnterprise_mDr.IsEnabled = false;
            txtColEnterprise_mDr.Clear();

            grbSameColEnterprise.IsEnabled = false;
            grbNotSameColEnterprise.IsEnabled = false;

            txtIDEnterprise.Text = "多列用逗号分隔";
            txtIDEnterprise.FontStyle = FontStyles.Italic;
            txtIDEnterprise.Foreground = Brushes.Gray;
            txtIDEnterprise.IsEnabled = false;

            cmbSheetsEnterprise.Items.Clear();
            cmbSheetsEnterprise.IsEnabled = false;
            SEnterPrise.Clear();
        }
        #endregion

        #region 文本框输入后引发相应事件
        /// <summary>
        /// 文本框控制
        /// </summary>
        /// <param name="sender">当前对象</param>
        /// <param name="e">参数</param>
        void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            switch (txt.Name)
            {
                //银行账单文件路径
                case "txtAccBank":
                    // The side is reset on every keystroke in the path box, so a half-typed path
                    // leaves it empty. Loading starts only once the text names an existing file.
                    ResetBank();
                    if (File.Exists(txt.Text))
                    {
                        // The lower-cased extension picks the loader, so ".XLSX" matches too. Any
                        // other extension leaves the side reset.
                        string ext = Path.GetExtension(txt.Text).ToLower();
                        switch (ext)
                        {
                            case ".xls":
                            case ".xlsx":
                                //excel文件可用ole/dde功能
                                if (ExcelApp != null)
                                {
                                    try
                                    {
                                        txtInformation.Text = "正在加载工作表......";
                                        App.DoEvents();
                                        //不支持动态调用且需要其他参数的方法和属性，无法省略或传入null值

                                        //动态调用时，参数可以为具名参数
                                        //动态调用时，动态参数和非动态参数不能在一起

                                        dynamic mWb = ((dynamic)ExcelApp).Workbooks.Open(txt.Text);
                                        // Only sheet names are read at this point. The workbook is
                                        // closed again right after, and the chosen sheet's data is
                                        // exported later by cmb_SelectionChanged.
                                        cmbSheetsBank.Items.Clear();
                                        foreach (var mySheets in ((System.Collections.IEnumerable)((dynamic)mWb).Worksheets))
                                        {
                                            cmbSheetsBank.Items.Add(((dynamic)mySheets).Name);
                                        }
                                        //允许用户编辑账单数据
                                        grbDataFormatBank.IsEnabled = true;
                                        // Once the workbook is closed, setting SelectedIndex to 0
                                        // raises SelectionChanged. cmb_SelectionChanged then
                                        // reopens the file and loads the first sheet.
                                        cmbSheetsBank.IsEnabled = true;

                                        ((dynamic)ExcelApp).Workbooks.Close();
                                        txtInformation.Text = "加载工作表完毕。";
                                        App.DoEvents();
                                        //引发cmb事件，进而加载数据
                                        cmbSheetsBank.SelectedIndex = 0;

                                    }
                                    catch
                                    {
                                        // Any failure while opening the workbook or reading its
                                        // sheet names ends here. The side stays reset, and the
                                        // workbooks Excel opened are closed.
                                        txtException.AppendText(string.Format("{0} 加载文件失败。\n", DateTime.Now.ToLongTimeString()));
                                        txtException.ScrollToEnd();
                                        ((dynamic)ExcelApp).Workbooks.Close();
                                    }
                                }
                                else
                                {
                                    // ExcelApp is null because Excel could not be started in the
                                    // constructor, so Excel files cannot be read.
                                    txtException.AppendText(string.Format("{0} 未安装Excel或加载失败。\n", DateTime.Now.ToLongTimeString()));
                                    txtException.ScrollToEnd();
                                }
                                break;
                            case ".txt":
                                //文本文件需手动设置分隔符
                                grbDataFormatBank.IsEnabled = true;
                                // A .txt file is first loaded with a separator list that holds
                                // only an empty string, which makes String.Split cut at white
                                // space. The column and ID boxes stay disabled until a separator
                                // is typed; see the txtSeperatorBank branch below.
                                txtSeperatorBank.IsEnabled = true;
                                //加载数据
                                SetDataSource_txt(ref SBank, txt.Text, new string[] { string.Empty }, ref datViewBank);
                                //允许用户编辑文件内容
                                txtStartRowBank.IsEnabled = true;
                                txtFinalRowBank.IsEnabled = true;
                                break;
                            case ".csv":
                                //CSV文件分隔符约定为","
                                SetDataSource_txt(ref SBank, txt.Text, null, ref datViewBank);
                                //允许用户编辑文件内容
                                grbDataFormatBank.IsEnabled = true;
                                // The CSV was loaded through GetArrayFromCSV, which does not use
                                // the null separator list. Every row, column and ID control is
                                // therefore enabled at once.
                                txtStartRowBank.IsEnabled = true;
                                txtFinalRowBank.IsEnabled = true;

                                grbSameColBank.IsEnabled = true;
                                grbNotSameColBank.IsEnabled = true;

                                txtIDBank.IsEnabled = true;
                                txtColBank.IsEnabled = true;
                                txtColBank_mCr.IsEnabled = true;
                                txtColBank_mDr.IsEnabled = true;

                                break;
                            default:
                                break;
                        }
                    }
                    break;
                //企业账目文件路径
                case "txtAccEnterprise":
                    // Mirrors the bank branch above for the enterprise path, with the same
                    // reset-then-load order.
                    ResetEnterprise();
                    if (File.Exists(txt.Text))
                    {
                        string ext = Path.GetExtension(txt.Text).ToLower();
                        switch (ext)
                        {
                            case ".xls":
                            case ".xlsx":
                                //excel文件可用ole/dde功能
                                if (ExcelApp != null)
                                {
                                    try
                                    {
                                        txtInformation.Text = "正在加载工作表......";
                                        App.DoEvents();
                                        //不支持动态调用且需要其他参数的方法和属性，无法省略或传入null值

                                        //动态调用时，参数可以为具名参数
                                        //动态调用时，动态参数和非动态参数不能在一起

                                        dynamic mWb = ((dynamic)ExcelApp).Workbooks.Open(txt.Text);
                                        cmbSheetsEnterprise.Items.Clear();
                                        foreach (var mySheets in ((System.Collections.IEnumerable)((dynamic)mWb).Worksheets))
                                        {
                                            cmbSheetsEnterprise.Items.Add(((dynamic)mySheets).Name);
                                        }
                                        //允许用户编辑账单数据
                                        grbDataFormatEnterprise.IsEnabled = true;
                                        cmbSheetsEnterprise.IsEnabled = true;

                                        ((dynamic)ExcelApp).Workbooks.Close();
                                        txtInformation.Text = "加载工作表完毕。";
                                        App.DoEvents();
                                        //引发cmb事件，进而加载数据
                                        cmbSheetsEnterprise.SelectedIndex = 0;

                                    }
                                    catch
                                    {
                                        txtException.AppendText(string.Format("{0} 加载文件失败。\n", DateTime.Now.ToLongTimeString()));
                                        txtException.ScrollToEnd();
                                        ((dynamic)ExcelApp).Workbooks.Close();
                                    }
                                }
                                else
                                {
                                    txtException.AppendText(string.Format("{0} 未安装Excel或加载失败。\n", DateTime.Now.ToLongTimeString()));
                                    txtException.ScrollToEnd();
                                }
                                break;
                            case ".txt":
                                //文本文件需手动设置分隔符
                                grbDataFormatEnterprise.IsEnabled = true;
                                txtSeperatorEnterprise.IsEnabled = true;
                                //加载数据
                                SetDataSource_txt(ref SEnterPrise, txt.Text, new string[] { string.Empty }, ref datViewEnterprise);//加载数据
                                //允许用户编辑文件内容
                                txtStartRowEnterprise.IsEnabled = true;
                                txtFinalRowEnterprise.IsEnabled = true;
                                break;
                            case ".csv":
                                //CSV文件分隔符约定为","
                                SetDataSource_txt(ref SEnterPrise, txt.Text, null, ref datViewEnterprise);//加载数据
                                //允许用户编辑文件内容
                                grbDataFormatEnterprise.IsEnabled = true;
                                txtStartRowEnterprise.IsEnabled = true;
                                txtFinalRowEnterprise.IsEnabled = true;

                                grbSameColEnterprise.IsEnabled = true;
                                grbNotSameColEnterprise.IsEnabled = true;

                                txtIDEnterprise.IsEnabled = true;
                                txtColEnterprise.IsEnabled = true;
                                txtColEnterprise_mCr.IsEnabled = true;
                                txtColEnterprise_mDr.IsEnabled = true;

                                break;
                            default:
                                break;
                        }
                    }
                    break;
                //银行账单分隔符
                case "txtSeperatorBank":
                    // Any separator edit first disables and empties the column boxes and restores
                    // the ID placeholder, since a new split can produce a different set of
                    // columns.
                    grbSameColBank.IsEnabled = false;
                    grbNotSameColBank.IsEnabled = false;
                    txtColBank.IsEnabled = false;
                    txtColBank.Clear();
                    txtColBank_mCr.IsEnabled = false;
                    txtColBank_mCr.Clear();
                    txtColBank_mDr.IsEnabled = false;
                    txtColBank_mDr.Clear();

                    txtIDBank.IsEnabled = false;
                    txtIDBank.FontStyle = FontStyles.Italic;
                    txtIDBank.Text = "多列用逗号分隔";

                    // Empty text reloads with the white-space split and leaves the column boxes
                    // disabled. Any other text becomes a separator list through
                    // GetSeperatorsFromString; for example, ";, " gives ";", " " and a tab.
                    if (txt.Text.Length == 0)
                    {
                        SetDataSource_txt(ref SBank, txtAccBank.Text, new string[] { string.Empty }, ref datViewBank);
                    }
                    else
                    {
                        grbSameColBank.IsEnabled = true;
                        grbNotSameColBank.IsEnabled = true;
                        txtIDBank.IsEnabled = true;
                        txtColBank.IsEnabled = true;
                        txtColBank_mCr.IsEnabled = true;
                        txtColBank_mDr.IsEnabled = true;
                        SetDataSource_txt(ref SBank, txtAccBank.Text, GetSeperatorsFromString(txt.Text), ref datViewBank);
                    }
                    break;
                //企业账目分隔符
                case "txtSeperatorEnterprise":
                    // Mirrors the bank separator branch for the enterprise side.
                    grbSameColEnterprise.IsEnabled = false;
                    grbNotSameColEnterprise.IsEnabled = false;
                    txtColEnterprise.IsEnabled = false;
                    txtColEnterprise.Clear();
                    txtColEnterprise_mCr.IsEnabled = false;
                    txtColEnterprise_mCr.Clear();
                    txtColEnterprise_mDr.IsEnabled = false;
                    txtColEnterprise_mDr.Clear();

                    txtIDEnterprise.IsEnabled = false;
                    txtIDEnterprise.FontStyle = FontStyles.Italic;
                    txtIDEnterprise.Text = "多列用逗号分隔";

                    if (txt.Text.Length == 0)
                    {
                        SetDataSource_txt(ref SEnterPrise, txtAccEnterprise.Text, new string[] { string.Empty }, ref datViewEnterprise);
                    }
                    else
                    {
                        grbSameColEnterprise.IsEnabled = true;
                        grbNotSameColEnterprise.IsEnabled = true;
                        txtIDEnterprise.IsEnabled = true;
                        txtColEnterprise.IsEnabled = true;
                        txtColEnterprise_mCr.IsEnabled = true;
                        txtColEnterprise_mDr.IsEnabled = true;
                        SetDataSource_txt(ref SEnterPrise, txtAccEnterprise.Text, GetSeperatorsFromString(txt.Text), ref datViewEnterprise);
                    }
                    break;
                default:
                    // IsStartEnable returns true when something would stop a run. btnStart is
                    // therefore enabled only when no row, amount or ID entry on either side fails
                    // NoHope.
                    btnStart.IsEnabled = !IsStartEnable();
                    break;
            }
        }
        #endregion

        #region 下拉表格选中后引发相应事件
        /// <summary>
        /// 下拉表格控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Exports the chosen Excel sheet to a temporary CSV file and loads that file through
            // the CSV path of SetDataSource_txt.
            ComboBox cmb = sender as ComboBox;
            //排除ExcelApp重置问题
            //ExcelApp复位后重新载入数据集

            if (cmb.SelectedIndex == -1)
            {
                // An index of -1 comes from Items.Clear in the reset methods and in the Excel
                // loader. Returning here avoids opening a workbook when no sheet is chosen.
                return;
            }
            txtInformation.Text = "正在加载数据......";
            App.DoEvents();

            switch (cmb.Name)
            {
                case "cmbSheetsBank":

                    //使用本地应用数据目录的“tmp.csv”文件储存中间数据
                    dynamic mWb = ((dynamic)ExcelApp).Workbooks.Open(txtAccBank.Text);
                    // Excel's Worksheets collection is 1-based, so combo index 0 maps to sheet 1.
                    dynamic mSht = ((dynamic)mWb).Worksheets[cmbSheetsBank.SelectedIndex + 1];

                    // Any earlier tmp.csv is removed before SaveAs writes it. SaveAs is given the
                    // name without an extension, and the next call reads the result as tmp.csv.
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv")) { File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv"); }
                    ((dynamic)mSht).SaveAs(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp", 6);
                    ((dynamic)ExcelApp).Workbooks.Close();

                    //加载csv数据
                    SetDataSource_txt(ref SBank, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv", null, ref datViewBank);
                    // After loading, the visible grid columns match the sheet's widest row. All
                    // row, column and ID boxes are therefore emptied and enabled for fresh entry.
                    grbDataFormatBank.IsEnabled = true;

                    txtStartRowBank.IsEnabled = true;
                    txtStartRowBank.Clear();
                    txtFinalRowBank.IsEnabled = true;
                    txtFinalRowBank.Clear();
                    grbSameColBank.IsEnabled = true;
                    grbNotSameColBank.IsEnabled = true;

                    txtIDBank.IsEnabled = true;
                    txtIDBank.Text = "多列用逗号分隔";
                    txtColBank.IsEnabled = true;
                    txtColBank.Clear();

                    txtColBank_mCr.IsEnabled = true;
                    txtColBank_mCr.Clear();
                    txtColBank_mDr.IsEnabled = true;
                    txtColBank_mDr.Clear();

                    break;
                case "cmbSheetsEnterprise":

                    // Same export for the enterprise workbook. Both sides use the one tmp.csv
                    // path, and each export is read in full and then deleted before this handler
                    // returns.
                    dynamic mWb1 = ((dynamic)ExcelApp).Workbooks.Open(txtAccEnterprise.Text);
                    dynamic mSht1 = ((dynamic)mWb1).Worksheets[cmbSheetsEnterprise.SelectedIndex + 1];

                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv")) { File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv"); }
                    ((dynamic)mSht1).SaveAs(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp", 6);
                    ((dynamic)ExcelApp).Workbooks.Close();

                    //加载csv数据
                    SetDataSource_txt(ref SEnterPrise, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv", null, ref datViewEnterprise);
                    grbDataFormatEnterprise.IsEnabled = true;

                    txtStartRowEnterprise.IsEnabled = true;
                    txtStartRowEnterprise.Clear();
                    txtFinalRowEnterprise.IsEnabled = true;
                    txtFinalRowEnterprise.Clear();
                    grbSameColEnterprise.IsEnabled = true;
                    grbNotSameColEnterprise.IsEnabled = true;

                    txtIDEnterprise.IsEnabled = true;
                    txtIDEnterprise.Text = "多列用逗号分隔";
                    txtColEnterprise.IsEnabled = true;
                    txtColEnterprise.Clear();
                    txtColEnterprise_mCr.IsEnabled = true;
                    txtColEnterprise_mCr.Clear();
                    txtColEnterprise_mDr.IsEnabled = true;
                    txtColEnterprise_mDr.Clear();

                    break;
                default:
                    break;
            }
            //删除释放资源后空出地文件
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\tmp.csv");
        }
        #endregion

        /// <summary>
        /// 判断字符串形式的数值
        /// </summary>
        /// <param name="t">待判断对象</param>
        /// <param name="max">最大值</param>
        /// <param name="outrange">是否超过最大值</param>
        /// <param name="unuseable">数值不可用</param>
        /// <returns>是否存在问题导致无法使用</returns>
        bool NoHope(string t, int max, out bool outrange, out bool unuseable)
        {
            // Checks a comma list of 1-based numbers against max. Empty text, or any part that is
            // not an unsigned integer, sets unuseable; a part equal to 0 or above max sets
            // outrange. The return value is true when either flag is set. With max 20: "3,25"
            // gives outrange, "2,x" gives unuseable, and "4,7" passes. Text made only of commas
            // yields no parts and passes.
            string[] ts = t.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            uint tmp = 0;
            bool done = false;
            bool donot = false;
            if (t.Length == 0)
            {
                donot = true;
            }
            // Every part is checked, and a later valid part never clears a flag set by an earlier
            // one.
            foreach (string i in ts)
            {
                if (uint.TryParse(i, out tmp))
                {
                    if (tmp > max || tmp == 0)
                    {
                        done = true;
                    }
                }
                else
                {
                    donot = true;
                }
            }
            outrange = done;
            unuseable = donot;
            // Both flags are still reported through the out parameters. When both are set, callers
            // show the unusable message first.
            if (outrange)
            {
                return true;
            }
            else
            {
                return unuseable;
            }
        }

        bool IsStartEnable()
        {
            // ra and ua are scratch outputs that each call overwrites. Only the NoHope return
            // values are combined into the result.
            bool ra = false;
            bool ua = false;

            // 银行
            //开始行、末行，是否没戏
            bool ass = NoHope(txtStartRowBank.Text, datViewBank.Items.Count, out ra, out ua);
            // Row numbers are checked against the loaded row count: with 120 rows, 1 to 120 pass.
            // An empty row box fails, so both the start and the final row must be filled.
            bool asl = NoHope(txtFinalRowBank.Text, datViewBank.Items.Count, out ra, out ua);
            //可见列数
            int numcol = datViewBank.Columns.Where((c) => (c.Visibility == Visibility.Visible)).Count();
            //ID列，是否没戏
            bool ids;
            // Column numbers may go up to the visible column count minus one. SetDataSource_txt
            // leaves position 0 plus one column per field visible, so 6 visible columns allow 1 to
            // 5. The ID list is optional: its placeholder or empty text counts as no problem.
            if (txtIDBank.Text == "多列用逗号分隔" || txtIDBank.Text.Length == 0)
            {
                ids = false;
            }
            else
            {
                ids = NoHope(txtIDBank.Text, numcol - 1, out ra, out ua);
            }
            //辅助比对列，是否没戏
            bool rc = NoHope(txtColBank.Text, numcol - 1, out ra, out ua);
            bool rmdrbank = NoHope(txtColBank_mDr.Text, numcol - 1, out ra, out ua);
            bool rmcrbank = NoHope(txtColBank_mCr.Text, numcol - 1, out ra, out ua);
            // Only the amount boxes of the chosen mode count: the single column in same-column
            // mode, otherwise both the debit and the credit box, each of which must hold a valid
            // number.
            bool rck = false;
            if (rdbDRSameColBank.IsChecked == true)
            {
                rck = rc;
            }
            else
            {
                rck = rmdrbank || rmcrbank;
            }

            //企业
            //开始行、末行，是否没戏
            bool ase = NoHope(txtStartRowEnterprise.Text, datViewEnterprise.Items.Count, out ra, out ua);
            // The enterprise side is checked with the same rules against its own grid.
            bool ael = NoHope(txtFinalRowEnterprise.Text, datViewEnterprise.Items.Count, out ra, out ua);
            //可见列数
            int aenumcol = datViewEnterprise.Columns.Where((c) => (c.Visibility == Visibility.Visible)).Count();
            //ID列，是否没戏
            bool aeids;
            if (txtIDEnterprise.Text == "多列用逗号分隔" || txtIDEnterprise.Text.Length == 0)
            {
                aeids = false;
            }
            else
            {
                aeids = NoHope(txtIDEnterprise.Text, aenumcol - 1, out ra, out ua);
            }
            //辅助比对列，是否没戏
            bool ark = NoHope(txtColEnterprise.Text, aenumcol - 1, out ra, out ua);
            bool armdrbank = NoHope(txtColEnterprise_mDr.Text, aenumcol - 1, out ra, out ua);
            bool armcrbank = NoHope(txtColEnterprise_mCr.Text, aenumcol - 1, out ra, out ua);
            bool aeck = false;
            if (rdbDRSameColEnterprise.IsChecked == true)
            {
                aeck = ark;
            }
            else
            {
                aeck = armdrbank || armcrbank;
            }


            // Any single failing check on either side makes this true, which disables btnStart.
            return ass || asl || ids || rck || ase || ael || aeids || aeck;

        }

        #region 文本框丢焦后触发相应事件

        void txt_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Reports problems in the box being left. It applies the same NoHope limits as
            // IsStartEnable but skips empty boxes, so leaving a box blank logs nothing.
            TextBox txt = sender as TextBox;

            bool ra = false;
            bool ua = false;

            switch (txt.Name)
            {
                //账目文件路径
                case "txtAccBank":
                case "txtAccEnterprise":
                    // A path that exists is checked only for its extension. A non-empty path that
                    // does not exist logs a message, and an empty box logs nothing.
                    if (File.Exists(txt.Text))
                    {
                        string ext = Path.GetExtension(txt.Text).ToLower();
                        switch (ext)
                        {
                            case ".xls":
                            case ".xlsx":
                                // .xls and .xlsx are accepted when Excel started; otherwise the
                                // same no-Excel message as the loader is logged.
                                if (ExcelApp != null)
                                {
                                    break;
                                }
                                txtException.AppendText(string.Format("{0} 未安装Excel或加载失败。\n", DateTime.Now.ToLongTimeString()));
                                txtException.ScrollToEnd();
                                break;
                            case ".txt":
                            case ".csv":
                                break;
                            default:
                                txtException.AppendText(string.Format("{0} 不支持的文件格式。\n", DateTime.Now.ToLongTimeString()));
                                txtException.ScrollToEnd();
                                break;
                        }
                    }
                    else if (txt.Text.Length > 0)
                    {
                        txtException.AppendText(string.Format("{0} 文件不存在。\n", DateTime.Now.ToLongTimeString()));
                        txtException.ScrollToEnd();
                    }
                    break;
                //钩对序号列
                case "txtIDBank":

                    // The placeholder and empty text both mean "no ID columns" and are not
                    // checked.
                    if (txt.Text != "多列用逗号分隔" && txt.Text.Length > 0)
                    {
                        int numcol = datViewBank.Columns.Where((c) => (c.Visibility == Visibility.Visible)).Count();
                        NoHope(txt.Text, numcol - 1, out ra, out ua);
                        // When both flags are set, only the unusable message is logged.
                        if (ua)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列信息不可用。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                        else if (ra)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列超出数据实际列数。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                    }
                    break;
                case "txtIDEnterprise":
                    
                    if (txt.Text != "多列用逗号分隔" && txt.Text.Length > 0)
                    {
                        int numcol = datViewEnterprise.Columns.Where((c) => (c.Visibility == Visibility.Visible)).Count();
                        NoHope(txt.Text, numcol - 1, out ra, out ua);
                        if (ua)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列信息不可用。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                        else if (ra)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列超出数据实际列数。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                    }
                    break;
                //比对列控制（银行、企业）
                case "txtColBank":
                case "txtColBank_mCr":
                case "txtColBank_mDr":
                    if (txt.Text.Length > 0)
                    {
                        int numcol = datViewBank.Columns.Where((c) => (c.Visibility == Visibility.Visible)).Count();
                        NoHope(txt.Text, numcol - 1, out ra, out ua);
                        if (ua)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列信息不可用。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                        else if (ra)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列超出数据实际列数。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                    }
                    break;
                case "txtColEnterprise":
                case "txtColEnterprise_mCr":
                case "txtColEnterprise_mDr":
                    if (txt.Text.Length > 0)
                    {
                        int numcol = datViewEnterprise.Columns.Where((c) => (c.Visibility == Visibility.Visible)).Count();
                        NoHope(txt.Text, numcol - 1, out ra, out ua);
                        if (ua)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列信息不可用。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                        else if (ra)
                        {
                            txtException.AppendText(string.Format("{0} 指定的列超出数据实际列数。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                    }
                    break;
                //行范围（银行、企业）
                case "txtStartRowBank":
                case "txtFinalRowBank":
                    if (txt.Text.Length > 0)
                    {
                        // Rows are limited by the grid's row count, so valid values run from 1 to
                        // Items.Count.
                        NoHope(txt.Text, datViewBank.Items.Count, out ra, out ua);
                        if (ua)
                        {
                            txtException.AppendText(string.Format("{0} 指定的行信息不可用。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                        else if (ra)
                        {
                            txtException.AppendText(string.Format("{0} 指定的行超出数据实际行数。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                    }
                    break;
                case "txtStartRowEnterprise":
                case "txtFinalRowEnterprise":
                    if (txt.Text.Length > 0)
                    {
                        NoHope(txt.Text, datViewEnterprise.Items.Count, out ra, out ua);
                        if (ua)
                        {
                            txtException.AppendText(string.Format("{0} 指定的行信息不可用。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                        else if (ra)
                        {
                            txtException.AppendText(string.Format("{0} 指定的行超出数据实际行数。\n", DateTime.Now.ToLongTimeString()));
                            txtException.ScrollToEnd();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        void txt_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Restores the grey italic placeholder in empty path, ID and separator boxes.
            // txt_GotKeyboardFocus recognises these texts by their first characters and removes
            // them again.
            TextBox txt = sender as TextBox;
            switch (txt.Name)
            {
                case "txtAccBank":
                case "txtAccEnterprise":
                    if (txt.Text.Length == 0)
                    {
                        txt.FontStyle = FontStyles.Italic;
                        txt.Foreground = Brushes.Gray;
                        // Setting the placeholder raises TextChanged, which resets this side
                        // again. The placeholder is not an existing file, so nothing is loaded.
                        txt.Text = "文件路径，支持Excel文件、文本文件、CSV文件。";
                    }
                    break;
                case "txtIDBank":
                case "txtIDEnterprise":
                    if (txt.Text.Length == 0)
                    {
                        txt.FontStyle = FontStyles.Italic;
                        txt.Foreground = Brushes.Gray;
                        txt.Text = "多列用逗号分隔";
                    }
                    break;
                case "txtSeperatorBank":
                case "txtSeperatorEnterprise":
                    if (txt.Text.Length == 0)
                    {
                        txt.FontStyle = FontStyles.Italic;
                        txt.Foreground = Brushes.Gray;
                        txt.Text = "多个用逗号分隔";
                    }
                    break;
            }
        }
        #endregion

        #region 关键方法
        /// <summary>
        /// 加载文本文件
        /// </summary>
        /// <param name="source">容器</param>
        /// <param name="originfile">文本路径</param>
        /// <param name="seperators">分隔符</param>
        /// <param name="gd">datview</param>
        void SetDataSource_txt(ref ObservableCollection<BaseData> source, string originfile, string[] seperators, ref DataGrid gd)
        {
            // Loads a .txt or .csv file into source and adjusts the columns of gd. A missing path
            // or any other extension returns at once, leaving source untouched.
            if (!File.Exists(originfile)) { return; }
            string ext = Path.GetExtension(originfile).ToLower();
            if (ext != ".txt" && ext != ".csv") { return; }
            txtInformation.Text = "正在加载数据......";
            App.DoEvents();
            //加载数据时指定为第一页，但是不重置，防止excel文件加载工作表却无数据情况
            source.Clear();
            BaseData.StreamNum = 1;

            //加载数据时显示全部列
            foreach (DataGridColumn c in gd.Columns)
            {
                // All columns are made visible first, so the hiding at the end reflects only this
                // file's width.
                c.Visibility = Visibility.Visible;
            }

            // The reports are written later with the same Encoding.Default, so input and output
            // share one encoding.
            string[] buffer = File.ReadAllLines(originfile, Encoding.Default);
            //为添加临时列准备
            int numl = 0;
            string[] tbj = null;
            List<string> tbj_other = null;

            if (ext == ".csv")
            {
                for (int z = 0; z < buffer.Length; z++)
                {
                    // Lines holding only commas and white space are skipped, so blank spreadsheet
                    // rows exported as ",,," add no record. Grid row numbers, and with them the
                    // start and final rows, count only the non-blank lines.
                    if (buffer[z].Replace(",", string.Empty).Trim().Length > 0)
                    {
                        tbj = GetArrayFromCSV(buffer[z]);
                        // numl tracks the field count of the widest line, which decides how many
                        // columns stay visible.
                        numl = Math.Max(numl, tbj.Length);
                        source.Add(GetBaseDataFromStringArray(tbj));
                    }
                }
            }
            else
            {
                tbj_other = new List<string>();
                for (int z = 0; z < buffer.Length; z++)
                {
                    if (buffer[z].Replace(",", string.Empty).Trim().Length > 0)
                    {
                        // A trailing empty field from a line that ends in a separator is dropped.
                        // With ";" as separator, "a;b;" gives 2 fields, not 3. Split always
                        // returns at least one element, so Last is defined.
                        tbj_other = buffer[z].Split(seperators, StringSplitOptions.None).ToList();
                        if (tbj_other.Last().Length == 0)
                        {
                            tbj_other.RemoveAt(tbj_other.Count - 1);
                        }
                        numl = Math.Max(numl, tbj_other.Count);
                        source.Add(GetBaseDataFromStringArray(tbj_other.ToArray()));
                    }
                }
            }

            foreach (DataGridColumn col in gd.Columns)
            {
                // Columns are resized to their cell contents after the rows are in place.
                col.Width = DataGridLength.SizeToCells;
            }

            //备用列隐藏
            if (numl < 20)
            {
                // Columns numl+1 to 20 are hidden, leaving positions 0 to numl visible; for
                // example, numl 7 hides 8 to 20. This expects the grid to have columns up to index
                // 20. With 20 or more fields nothing is hidden, and GetBaseDataFromStringArray
                // keeps only the first 20 fields.
                for (int ids = (numl + 1); ids <= 20; ids++)
                {
                    gd.Columns[ids].Visibility = Visibility.Hidden;
                }
            }
            txtInformation.Text = "加载数据完毕。";
        }

        /// <summary>
        /// 字符串转换成字符串数组
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        string[] GetArrayFromCSV(string s)
        {
            // Splits one CSV line on the commas that sit outside quotes, by turning those commas
            // into "|" and splitting on "|". bk is true outside quotes, and each quote toggles it,
            // except the line's last quote, which always sets it true. For a,"b,c",d: the comma at
            // 1 becomes "|", the quote at 2 clears bk, the comma at 4 stays, the quote at 6 sets
            // bk, and the comma at 7 becomes "|", giving a, "b,c" and d.
            int tmp = s.LastIndexOf("\"");
            StringBuilder t = new StringBuilder(s);
            bool bk = true;
            for (int csvLp = 0; csvLp < s.Length; csvLp++)
            {
                if (s[csvLp] == ',' && bk != false)
                {
                    // Replace is limited to one character at csvLp, so only this comma changes.
                    // The old and new strings have the same length, so positions in t stay aligned
                    // with s.
                    t.Replace(",", "|", csvLp, 1);
                }
                else
                {
                    if (s[csvLp] == '\"')
                    {
                        if (csvLp == tmp)
                        {
                            bk = true;
                        }
                        else
                        {
                            bk = !bk;
                        }
                    }
                }
            }

            // The quotes remain in the fields here; GetBaseDataFromStringArray trims them off.
            return t.ToString().Split(new string[] { "|" }, StringSplitOptions.None);
        }

        /// <summary>
        /// 字符串数组转化为数据结构
        /// </summary>
        /// <param name="s">字符串数组</param>
        /// <returns>数据结构列表</returns>
        BaseData GetBaseDataFromStringArray(string[] s)
        {
            // Copies up to 20 fields into Part1 to Part20, trimming white space and then double
            // quotes at both ends. Fields after the 20th are dropped, and parts without a field
            // are left unassigned. Part0 is not set here; btnStart_Click writes the match number
            // into it.
            BaseData tmp = new BaseData();
            if (s.Length > 0)
            {
                tmp.Part1 = s[0].Trim().Trim('\"');
            }
            if (s.Length > 1)
            {
                tmp.Part2 = s[1].Trim().Trim('\"');
            }
            if (s.Length > 2)
            {
                tmp.Part3 = s[2].Trim().Trim('\"');
            }
            if (s.Length > 3)
            {
                tmp.Part4 = s[3].Trim().Trim('\"');
            }
            if (s.Length > 4)
            {
                tmp.Part5 = s[4].Trim().Trim('\"');
            }
            if (s.Length > 5)
            {
                tmp.Part6 = s[5].Trim().Trim('\"');
            }
            if (s.Length > 6)
            {
                tmp.Part7 = s[6].Trim().Trim('\"');
            }
            if (s.Length > 7)
            {
                tmp.Part8 = s[7].Trim().Trim('\"');
            }
            if (s.Length > 8)
            {
                tmp.Part9 = s[8].Trim().Trim('\"');
            }
            if (s.Length > 9)
            {
                tmp.Part10 = s[9].Trim().Trim('\"');
            }
            if (s.Length > 10)
            {
                tmp.Part11 = s[10].Trim().Trim('\"');
            }
            if (s.Length > 11)
            {
                tmp.Part12 = s[11].Trim().Trim('\"');
            }
            if (s.Length > 12)
            {
                tmp.Part13 = s[12].Trim().Trim('\"');
            }
            if (s.Length > 13)
            {
                tmp.Part14 = s[13].Trim().Trim('\"');
            }
            if (s.Length > 14)
            {
                tmp.Part15 = s[14].Trim().Trim('\"');
            }
            if (s.Length > 15)
            {
                tmp.Part16 = s[15].Trim().Trim('\"');
            }
            if (s.Length > 16)
            {
                tmp.Part17 = s[16].Trim().Trim('\"');
            }
            if (s.Length > 17)
            {
                tmp.Part18 = s[17].Trim().Trim('\"');
            }
            if (s.Length > 18)
            {
                tmp.Part19 = s[18].Trim().Trim('\"');
            }
            if (s.Length > 19)
            {
                tmp.Part20 = s[19].Trim().Trim('\"');
            }
            return tmp;
        }

        /// <summary>
        /// 将文本内容转化为分隔符数组
        /// </summary>
        /// <param name="s">文本内容</param>
        /// <returns>分隔符数组</returns>
        string[] GetSeperatorsFromString(string s)
        {
            // A lone comma means the comma itself is the separator.
            if (s == ",")
            {
                return new string[] { ",", };
            }
            string[] t = s.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> sba = t.ToList();
            if (s.Contains(",,,"))
            {
                sba.Add(",");
            }
            // A typed space also adds a tab as a separator. For example, " ," splits into one
            // space entry and yields a space and a tab.
            if (sba.Contains(" "))
            {
                sba.Add("\t");
            }
            // Commas divide the entries and are themselves dropped, unless ",,," appears anywhere,
            // which adds the comma back. ";,|,,," gives ";", "|" and ",". Distinct removes
            // repeats: " , " gives a single space entry plus the tab.
            return sba.Distinct().ToArray();
        }

        /// <summary>
        /// 从账单数据创建对账结构
        /// </summary>
        /// <param name="b">账单数据</param>
        /// <param name="keycols">钩稽列</param>
        /// <param name="moneycol">金额列</param>
        /// <param name="opposite">同样为负</param>
        /// <returns>交易记录</returns>
        TradeRecord GetTradeRecordFromBaseData(BaseData b, string keycols, string moneycol, bool opposite)
        {

            //获取金额
            double moneyvalue = 0;
            // moneycol is the column box text and selects a part only when it is "1" to "20". Any
            // other text, or a cell that does not parse as a double, leaves moneyvalue at 0.
            switch (moneycol)
            {
                case "1":
                    double.TryParse(b.Part1, out moneyvalue);
                    break;
                case "2":
                    double.TryParse(b.Part2, out moneyvalue);
                    break;
                case "3":
                    double.TryParse(b.Part3, out moneyvalue);
                    break;
                case "4":
                    double.TryParse(b.Part4, out moneyvalue);
                    break;
                case "5":
                    double.TryParse(b.Part5, out moneyvalue);
                    break;
                case "6":
                    double.TryParse(b.Part6, out moneyvalue);
                    break;
                case "7":
                    double.TryParse(b.Part7, out moneyvalue);
                    break;
                case "8":
                    double.TryParse(b.Part8, out moneyvalue);
                    break;
                case "9":
                    double.TryParse(b.Part9, out moneyvalue);
                    break;
                case "10":
                    double.TryParse(b.Part10, out moneyvalue);
                    break;
                case "11":
                    double.TryParse(b.Part11, out moneyvalue);
                    break;
                case "12":
                    double.TryParse(b.Part12, out moneyvalue);
                    break;
                case "13":
                    double.TryParse(b.Part13, out moneyvalue);
                    break;
                case "14":
                    double.TryParse(b.Part14, out moneyvalue);
                    break;
                case "15":
                    double.TryParse(b.Part15, out moneyvalue);
                    break;
                case "16":
                    double.TryParse(b.Part16, out moneyvalue);
                    break;
                case "17":
                    double.TryParse(b.Part17, out moneyvalue);
                    break;
                case "18":
                    double.TryParse(b.Part18, out moneyvalue);
                    break;
                case "19":
                    double.TryParse(b.Part19, out moneyvalue);
                    break;
                case "20":
                    double.TryParse(b.Part20, out moneyvalue);
                    break;
            }
            // A zero amount, whether from a blank or an unparsable cell, throws. btnStart_Click
            // catches it, reports the 1-based row and stops the whole run.
            if (moneyvalue == 0) { throw new Exception("金额信息不可用。"); }

            //选中列代码
            string[] sl = keycols.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            //模糊搜索key
            StringBuilder k = new StringBuilder();
            // The key joins the chosen columns in ascending column order, whatever order was
            // typed, and skips the amount column; a column listed twice is added once. keycols
            // "5,2" with moneycol "3" gives Part2 followed by Part5. The ID placeholder matches no
            // column number, so an unset ID box gives an empty key.
            if (sl.Contains("1") && moneycol != "1") { k.Append(b.Part1); }
            if (sl.Contains("2") && moneycol != "2") { k.Append(b.Part2); }
            if (sl.Contains("3") && moneycol != "3") { k.Append(b.Part3); }
            if (sl.Contains("4") && moneycol != "4") { k.Append(b.Part4); }
            if (sl.Contains("5") && moneycol != "5") { k.Append(b.Part5); }
            if (sl.Contains("6") && moneycol != "6") { k.Append(b.Part6); }
            if (sl.Contains("7") && moneycol != "7") { k.Append(b.Part7); }
            if (sl.Contains("8") && moneycol != "8") { k.Append(b.Part8); }
            if (sl.Contains("9") && moneycol != "9") { k.Append(b.Part9); }
            if (sl.Contains("10") && moneycol != "10") { k.Append(b.Part10); }
            if (sl.Contains("11") && moneycol != "11") { k.Append(b.Part11); }
            if (sl.Contains("12") && moneycol != "12") { k.Append(b.Part12); }
            if (sl.Contains("13") && moneycol != "13") { k.Append(b.Part13); }
            if (sl.Contains("14") && moneycol != "14") { k.Append(b.Part14); }
            if (sl.Contains("15") && moneycol != "15") { k.Append(b.Part15); }
            if (sl.Contains("16") && moneycol != "16") { k.Append(b.Part16); }
            if (sl.Contains("17") && moneycol != "17") { k.Append(b.Part17); }
            if (sl.Contains("18") && moneycol != "18") { k.Append(b.Part18); }
            if (sl.Contains("19") && moneycol != "19") { k.Append(b.Part19); }
            if (sl.Contains("20") && moneycol != "20") { k.Append(b.Part20); }

            // opposite negates the amount: a cell of 250 becomes -250 when the side's negative
            // option is checked.
            if (opposite)
            {
                return new TradeRecord() { Amount = -moneyvalue, MatchKey = k.ToString() };
            }
            return new TradeRecord() { Amount = moneyvalue, MatchKey = k.ToString() };
        }

        /// <summary>
        ///  从账单数据创建对账结构
        /// </summary>
        /// <param name="b">账单数据</param>
        /// <param name="keycols">钩稽列</param>
        /// <param name="drcol">借方列</param>
        /// <param name="crcol">贷方列</param>
        /// <param name="opposite">同时为负</param>
        /// <returns>交易记录</returns>
        TradeRecord GetTradeRecordFromBaseData(BaseData b, string keycols, string drcol, string crcol, bool opposite)
        {

            //获取金额
            double dr = 0, cr = 0;
            // drcol and crcol are read the same way as moneycol. An empty or non-numeric cell
            // counts as 0, so a row may fill only one of the two columns.
            switch (drcol)
            {
                case "1":
                    double.TryParse(b.Part1, out dr);
                    break;
                case "2":
                    double.TryParse(b.Part2, out dr);
                    break;
                case "3":
                    double.TryParse(b.Part3, out dr);
                    break;
                case "4":
                    double.TryParse(b.Part4, out dr);
                    break;
                case "5":
                    double.TryParse(b.Part5, out dr);
                    break;
                case "6":
                    double.TryParse(b.Part6, out dr);
                    break;
                case "7":
                    double.TryParse(b.Part7, out dr);
                    break;
                case "8":
                    double.TryParse(b.Part8, out dr);
                    break;
                case "9":
                    double.TryParse(b.Part9, out dr);
                    break;
                case "10":
                    double.TryParse(b.Part10, out dr);
                    break;
                case "11":
                    double.TryParse(b.Part11, out dr);
                    break;
                case "12":
                    double.TryParse(b.Part12, out dr);
                    break;
                case "13":
                    double.TryParse(b.Part13, out dr);
                    break;
                case "14":
                    double.TryParse(b.Part14, out dr);
                    break;
                case "15":
                    double.TryParse(b.Part15, out dr);
                    break;
                case "16":
                    double.TryParse(b.Part16, out dr);
                    break;
                case "17":
                    double.TryParse(b.Part17, out dr);
                    break;
                case "18":
                    double.TryParse(b.Part18, out dr);
                    break;
                case "19":
                    double.TryParse(b.Part19, out dr);
                    break;
                case "20":
                    double.TryParse(b.Part20, out dr);
                    break;
            }

            cr = 0;
            switch (crcol)
            {
                case "1":
                    double.TryParse(b.Part1, out cr);
                    break;
                case "2":
                    double.TryParse(b.Part2, out cr);
                    break;
                case "3":
                    double.TryParse(b.Part3, out cr);
                    break;
                case "4":
                    double.TryParse(b.Part4, out cr);
                    break;
                case "5":
                    double.TryParse(b.Part5, out cr);
                    break;
                case "6":
                    double.TryParse(b.Part6, out cr);
                    break;
                case "7":
                    double.TryParse(b.Part7, out cr);
                    break;
                case "8":
                    double.TryParse(b.Part8, out cr);
                    break;
                case "9":
                    double.TryParse(b.Part9, out cr);
                    break;
                case "10":
                    double.TryParse(b.Part10, out cr);
                    break;
                case "11":
                    double.TryParse(b.Part11, out cr);
                    break;
                case "12":
                    double.TryParse(b.Part12, out cr);
                    break;
                case "13":
                    double.TryParse(b.Part13, out cr);
                    break;
                case "14":
                    double.TryParse(b.Part14, out cr);
                    break;
                case "15":
                    double.TryParse(b.Part15, out cr);
                    break;
                case "16":
                    double.TryParse(b.Part16, out cr);
                    break;
                case "17":
                    double.TryParse(b.Part17, out cr);
                    break;
                case "18":
                    double.TryParse(b.Part18, out cr);
                    break;
                case "19":
                    double.TryParse(b.Part19, out cr);
                    break;
                case "20":
                    double.TryParse(b.Part20, out cr);
                    break;
            }
            // Only a row with both the debit and the credit value at 0 throws.
            if (dr == 0 && cr == 0) { throw new Exception("金额信息不可用。"); }

            //选中列代码
            string[] sl = keycols.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            //模糊搜索key
            StringBuilder k = new StringBuilder();
            // Neither amount column goes into the key.
            if (sl.Contains("1") && drcol != "1" && crcol != "1") { k.Append(b.Part1); }
            if (sl.Contains("2") && drcol != "2" && crcol != "2") { k.Append(b.Part2); }
            if (sl.Contains("3") && drcol != "3" && crcol != "3") { k.Append(b.Part3); }
            if (sl.Contains("4") && drcol != "4" && crcol != "4") { k.Append(b.Part4); }
            if (sl.Contains("5") && drcol != "5" && crcol != "5") { k.Append(b.Part5); }
            if (sl.Contains("6") && drcol != "6" && crcol != "6") { k.Append(b.Part6); }
            if (sl.Contains("7") && drcol != "7" && crcol != "7") { k.Append(b.Part7); }
            if (sl.Contains("8") && drcol != "8" && crcol != "8") { k.Append(b.Part8); }
            if (sl.Contains("9") && drcol != "9" && crcol != "9") { k.Append(b.Part9); }
            if (sl.Contains("10") && drcol != "10" && crcol != "10") { k.Append(b.Part10); }
            if (sl.Contains("11") && drcol != "11" && crcol != "11") { k.Append(b.Part11); }
            if (sl.Contains("12") && drcol != "12" && crcol != "12") { k.Append(b.Part12); }
            if (sl.Contains("13") && drcol != "13" && crcol != "13") { k.Append(b.Part13); }
            if (sl.Contains("14") && drcol != "14" && crcol != "14") { k.Append(b.Part14); }
            if (sl.Contains("15") && drcol != "15" && crcol != "15") { k.Append(b.Part15); }
            if (sl.Contains("16") && drcol != "16" && crcol != "16") { k.Append(b.Part16); }
            if (sl.Contains("17") && drcol != "17" && crcol != "17") { k.Append(b.Part17); }
            if (sl.Contains("18") && drcol != "18" && crcol != "18") { k.Append(b.Part18); }
            if (sl.Contains("19") && drcol != "19" && crcol != "19") { k.Append(b.Part19); }
            if (sl.Contains("20") && drcol != "20" && crcol != "20") { k.Append(b.Part20); }

            // Without opposite the amount is credit minus debit; with it, debit minus credit.
            // Debit 100 and credit 0 give -100, or 100 with opposite.
            if (opposite)
            {
                return new TradeRecord() { Amount = dr - cr, MatchKey = k.ToString() };
            }
            return new TradeRecord() { Amount = cr - dr, MatchKey = k.ToString() };
        }

        #endregion

        #region 操作栏按钮们

        private void btnAccBankSelector_Click(object sender, RoutedEventArgs e)
        {
            // Assigning Text raises TextChanged, which resets the bank side and loads the chosen
            // file. The grey placeholder style is switched off first.
            bool? done = SelectDia.ShowDialog(this);
            // done == true already implies HasValue, so the second test adds nothing to the
            // condition.
            if ((done == true) && (done.HasValue))
            {
                txtAccBank.FontStyle = FontStyles.Normal;
                txtAccBank.Foreground = Brushes.Black;
                txtAccBank.Text = SelectDia.FileName;
            }
        }

        private void btnAccEnterpriseSelector_Click(object sender, RoutedEventArgs e)
        {
            bool? done = SelectDia.ShowDialog(this);
            if ((done == true) && (done.HasValue))
            {
                txtAccEnterprise.FontStyle = FontStyles.Normal;
                txtAccEnterprise.Foreground = Brushes.Black;
                txtAccEnterprise.Text = SelectDia.FileName;
            }
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Builds trade records for the chosen rows of both sides, pairs them, writes four text
            // reports and converts them into Excel files in a new desktop folder. Any row that
            // cannot become a record stops the run before matching, and no files are written.
            txtInformation.Text = "正在对账......";
            grbBank.IsEnabled = false;
            grbEnterprise.IsEnabled = false;
            btnStart.IsEnabled = false;
            App.DoEvents();
            IEnumerable<TradeRecord> select;
            grbBank.IsEnabled = true;
            grbEnterprise.IsEnabled = true;
            btnStart.IsEnabled = true;

            List<TradeRecord> TradeListBank = new List<TradeRecord>();


            // Row boxes hold 1-based, inclusive row numbers. Start 2 and final 5 read SBank
            // indexes 1 to 4, which is four rows.
            int rowoneb = int.Parse(txtStartRowBank.Text);
            int rowendb = int.Parse(txtFinalRowBank.Text);
            //
            if (rdbDRSameColBank.IsChecked == true)
            {
                for (int delp = rowoneb - 1; delp < rowendb; delp++)
                {
                    try
                    {
                        // opposite follows each side's own sign choice, so every outflow ends
                        // positive on both sides.
                        TradeListBank.Add(GetTradeRecordFromBaseData(SBank[delp], txtIDBank.Text, txtColBank.Text, (bool)rdbNegativeInBank.IsChecked));
                    }
                    //捕获各种异常
                    catch (Exception exc)
                    {
                        txtException.AppendText(string.Format("{0} 银行账单第{1}行 {2}\n", DateTime.Now.ToLongTimeString(), delp + 1, exc.Message));
                        txtException.ScrollToEnd();
                        // The failing row is selected and scrolled into view at the amount column.
                        // The column box number is used directly as the grid column position,
                        // which matches the headers set in datView_AutoGeneratedColumns.
                        datViewBank.SelectedIndex = delp;
                        datViewBank.ScrollIntoView(datViewBank.SelectedItem, datViewBank.Columns[int.Parse(txtColBank.Text)]);
                        // Returning here discards the partial list, so nothing is matched or
                        // written.
                        return;
                    }
                }
            }
            else
            {
                for (int delp = rowoneb - 1; delp < rowendb; delp++)
                {
                    try
                    {
                        // In debit/credit mode too, each side passes its own choice as it is.
                        TradeListBank.Add(GetTradeRecordFromBaseData(SBank[delp], txtIDBank.Text, txtColBank_mDr.Text, txtColBank_mCr.Text, (bool)rdbNegativeInBank_m.IsChecked));
                    }
                    catch (Exception exc)
                    {
                        txtException.AppendText(string.Format("{0} 银行账单第{1}行 {2}\n", DateTime.Now.ToLongTimeString(), delp + 1, exc.Message));
                        txtException.ScrollToEnd();
                        datViewBank.SelectedIndex = delp;
                        // In debit/credit mode the view scrolls to the debit column.
                        datViewBank.ScrollIntoView(datViewBank.SelectedItem, datViewBank.Columns[int.Parse(txtColBank_mDr.Text)]);
                        return;
                    }
                }
            }


            List<TradeRecord> TradeListEnterprise = new List<TradeRecord>();
            // Enterprise rows use the same 1-based, inclusive range as the bank rows above.
            int rowonee = int.Parse(txtStartRowEnterprise.Text);
            int rowende = int.Parse(txtFinalRowEnterprise.Text);

            //
            if (rdbDRSameColEnterprise.IsChecked == true)
            {
                for (int delp = rowonee - 1; delp < rowende; delp++)
                {
                    try
                    {
                        TradeListEnterprise.Add(GetTradeRecordFromBaseData(SEnterPrise[delp], txtIDEnterprise.Text, txtColEnterprise.Text, (bool)rdbNegativeInEnterprise.IsChecked));
                    }
                    //捕获各种异常
                    catch (Exception exc)
                    {
                        txtException.AppendText(string.Format("{0} 企业账目第{1}行 {2}\n", DateTime.Now.ToLongTimeString(), delp + 1, exc.Message));
                        txtException.ScrollToEnd();
                        datViewEnterprise.SelectedIndex = delp;
                        datViewEnterprise.ScrollIntoView(datViewEnterprise.SelectedItem, datViewEnterprise.Columns[int.Parse(txtColEnterprise.Text)]);
                        return;
                    }
                }
            }
            else
            {
                for (int delp = rowonee - 1; delp < rowende; delp++)
                {
                    try
                    {
                        TradeListEnterprise.Add(GetTradeRecordFromBaseData(SEnterPrise[delp], txtIDEnterprise.Text, txtColEnterprise_mDr.Text, txtColEnterprise_mCr.Text, (bool)rdbNegativeInEnterprise_m.IsChecked));
                    }
                    catch (Exception exc)
                    {
                        txtException.AppendText(string.Format("{0} 企业账目第{1}行 {2}\n", DateTime.Now.ToLongTimeString(), delp + 1, exc.Message));
                        txtException.ScrollToEnd();
                        datViewEnterprise.SelectedIndex = delp;
                        datViewEnterprise.ScrollIntoView(datViewEnterprise.SelectedItem, datViewEnterprise.Columns[int.Parse(txtColEnterprise_mDr.Text)]);
                        return;
                    }
                }
            }

            //开始执行钩对算法
            TradeRecord.CurrentMarkNum = 0;
            // Matching is first come, first matched. Bank records are taken in row order, and each
            // takes the first enterprise record that Equals it and still has MarkNum 0; both get
            // the next mark number, counting from 1. If bank rows B1 and B2 both equal only
            // enterprise row E1, then B1 and E1 get 1 and B2 stays unmarked.
            foreach (TradeRecord i in TradeListBank)
            {
                // select is a lazy query, so Count and First each run it again over the enterprise
                // list.
                select = TradeListEnterprise.Where((t) => (t.Equals(i) && t.MarkNum == 0));

                if (select.Count() > 0)
                {

                    i.MarkNum = select.First().MarkNum = ++TradeRecord.CurrentMarkNum;

                }
            }

            List<string> BankList = new List<string>();
            List<string> BankList2 = new List<string>();

            for (int l = 0; l < TradeListBank.Count; l++)
            {
                // Record l came from row l + start - 1, so the mark number is written back into
                // Part0 of the same BaseData the grid shows. Rows whose mark is "0" are also
                // collected into the unmatched list.
                BaseData tmpb = SBank[l + rowoneb - 1];
                tmpb.Part0 = TradeListBank[l].MarkNum.ToString();
                BankList.Add(tmpb.ToString());
                //筛选已做账未达账项
                if (tmpb.Part0 == "0")
                {
                    BankList2.Add(tmpb.ToString());
                }
            }

            List<string> EnterpriseList = new List<string>();
            List<string> EnterpriseList2 = new List<string>();

            for (int l = 0; l < TradeListEnterprise.Count; l++)
            {
                BaseData tmpe = SEnterPrise[l + rowonee - 1];
                tmpe.Part0 = TradeListEnterprise[l].MarkNum.ToString();
                EnterpriseList.Add(tmpe.ToString());
                //筛选已做账未达账项
                if (tmpe.Part0 == "0")
                {
                    EnterpriseList2.Add(tmpe.ToString());
                }
            }

            //将起始行的上一行作为表头插入输出列表
            if (rowoneb > 1)
            {
                // The row just above the start row is used as the header line of both reports of
                // this side, with Part0 set as the mark-column title. When the start row is 1,
                // those reports get no header line.
                BaseData headata = SBank[rowoneb - 2];
                headata.Part0 = "钩对码";
                BankList.Insert(0, headata.ToString());
                BankList2.Insert(0, headata.ToString());
            }

            if (rowonee > 1)
            {
                BaseData headata = SEnterPrise[rowonee - 2];
                headata.Part0 = "钩对码";
                EnterpriseList.Insert(0, headata.ToString());
                EnterpriseList2.Insert(0, headata.ToString());
            }

            //生成txt文件
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的银行账单.txt"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的银行账单.txt");
            }
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的企业账目.txt"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的企业账目.txt");
            }

            //筛选已做账未达账项生成文本文件
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\银行已做账企业未做账.txt"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\银行已做账企业未做账.txt");
            }
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\企业已做账银行未做账.txt"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\企业已做账银行未做账.txt");
            }

            // All four text reports are written to the local application data folder first: every
            // chosen row per side, and the unmatched rows per side.
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的银行账单.txt", BankList, Encoding.Default);
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的企业账目.txt", EnterpriseList, Encoding.Default);
            //筛选已做账未达账项生成文本文件
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\银行已做账企业未做账.txt", BankList2, Encoding.Default);
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\企业已做账银行未做账.txt", EnterpriseList2, Encoding.Default);

            //生成excel文件
            DirectoryInfo adfd = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\对账报告" + DateTime.Now.ToLongTimeString().Replace(":", string.Empty));
            // The report folder on the desktop is named after the current long time string with
            // its colons removed.
            try
            {
                int mCrBankCol = 0;
                int mDrBankCol = 0;
                if (rdbDRSameColBank.IsChecked == true)
                {
                    // The typed column number plus one is passed as the 1-based Excel column of
                    // the amount. In same-column mode the credit column stays 0 and is never used.
                    mDrBankCol = int.Parse(txtColBank.Text) + 1;
                }
                else
                {
                    mDrBankCol = int.Parse(txtColBank_mDr.Text) + 1;
                    mCrBankCol = int.Parse(txtColBank_mCr.Text) + 1;
                }
                // Each GenarateExcelFromTXT call deletes its text file once it succeeds, so the
                // catch below moves only the text reports that were not converted. If Excel never
                // started, ExcelApp is null and the first late-bound call throws, so all four text
                // files end up in the folder.
                GenarateExcelFromTXT(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的银行账单.txt", adfd.FullName + "\\钩对后的银行账单", mDrBankCol, mCrBankCol, (bool)rdbDRSameColBank.IsChecked);
                GenarateExcelFromTXT(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\银行已做账企业未做账.txt", adfd.FullName + "\\银行已做账企业未做账", mDrBankCol, mCrBankCol, (bool)rdbDRSameColBank.IsChecked);

                int mCrEnterpriseCol = 0;
                int mDrEnterpriseCol = 0;
                if (rdbDRSameColEnterprise.IsChecked == true)
                {
                    mDrEnterpriseCol = int.Parse(txtColEnterprise.Text) + 1;
                }
                else
                {
                    mDrEnterpriseCol = int.Parse(txtColEnterprise_mDr.Text) + 1;
                    mCrEnterpriseCol = int.Parse(txtColEnterprise_mCr.Text) + 1;
                }
                GenarateExcelFromTXT(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的企业账目.txt", adfd.FullName + "\\钩对后的企业账目", mDrEnterpriseCol, mCrEnterpriseCol, (bool)rdbDRSameColEnterprise.IsChecked);
                GenarateExcelFromTXT(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\企业已做账银行未做账.txt", adfd.FullName + "\\企业已做账银行未做账", mDrEnterpriseCol, mCrEnterpriseCol, (bool)rdbDRSameColEnterprise.IsChecked);
            }
            catch
            {
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的银行账单.txt")) { File.Move(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的银行账单.txt", adfd.FullName + "\\钩对后的银行账单.txt"); }
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的企业账目.txt")) { File.Move(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\钩对后的企业账目.txt", adfd.FullName + "\\钩对后的企业账目.txt"); }
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\银行已做账企业未做账.txt")) { File.Move(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\银行已做账企业未做账.txt", adfd.FullName + "\\银行已做账企业未做账.txt"); }
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\企业已做账银行未做账.txt")) { File.Move(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\企业已做账银行未做账.txt", adfd.FullName + "\\企业已做账银行未做账.txt"); }
            }
            // Only the last path segment, the new folder's name, is shown in the message.
            txtInformation.Text = string.Format("对账完毕，结果保存在桌面“{0}”文件夹内。\n钩对码相同的记录互相匹配；钩对码为零的记录是未达账项。\n钩对过程遵循“先出现，先匹配”原则，结果仅供参考。", adfd.FullName.Split(new string[] { "\\" }, StringSplitOptions.None).Last());
        }
        /// <summary>
        /// 从txt生成Excel文件
        /// </summary>
        /// <param name="txtpath">txt文件路径</param>
        /// <param name="xlspath">xls文件路径</param>
        /// <param name="numcol1">借方列</param>
        /// <param name="numcol2">贷方列</param>
        /// <param name="onecol">使用额列</param>
        void GenarateExcelFromTXT(string txtpath, string xlspath, int numcol1, int numcol2, bool onecol)
        {
            // The OpenText FieldInfo is a 21x2 table: each row pairs a 1-based column number with
            // a format code. Column 1 gets code 1, columns 2 to 21 get code 2, and the amount
            // column or columns are then switched to code 1. Amount columns are at most 20, so
            // numcol1 and numcol2 are at most 21 and stay inside the table. With numcol1 4 in
            // one-column mode, row 3 becomes (4, 1).
            Array columns = Array.CreateInstance(typeof(int), 21, 2);
            columns.SetValue(1, 0, 0);
            columns.SetValue(1, 0, 1);
            for (int c = 2; c <= 21; c++)
            {
                columns.SetValue(c, c - 1, 0);
                columns.SetValue(2, c - 1, 1);
            }

            if (onecol)
            {
                columns.SetValue(numcol1, numcol1 - 1, 0);
                columns.SetValue(1, numcol1 - 1, 1);
            }
            else
            {
                columns.SetValue(numcol1, numcol1 - 1, 0);
                columns.SetValue(1, numcol1 - 1, 1);
                columns.SetValue(numcol2, numcol2 - 1, 0);
                columns.SetValue(1, numcol2 - 1, 1);
            }
            // Excel splits each line at "|", and the opened text becomes the active workbook that
            // the calls below work on.
            ExcelApp.Workbooks.OpenText(txtpath, Other: true, OtherChar: "|", FieldInfo: columns);

            ExcelApp.ActiveWorkbook.ActiveSheet.Columns.AutoFit();
            // The save format code depends on whether the sheet's row count is above 65536.
            if (ExcelApp.ActiveWorkbook.ActiveSheet.Rows.Count > 65536)
            {
                ExcelApp.ActiveWorkbook.SaveAs(xlspath, 51);
            }
            else
            {
                ExcelApp.ActiveWorkbook.SaveAs(xlspath, 43);
            }

            // The text file is deleted only after the save has succeeded. A failure earlier in
            // this method leaves it in place, for btnStart_Click's catch to move.
            ExcelApp.Workbooks.Close();
            File.Delete(txtpath);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes any open workbooks, turns alerts back on and quits the Excel instance started
            // in the constructor. When Excel never started, there is nothing to release.
            if (ExcelApp != null)
            {
                ExcelApp.Workbooks.Close();
                ExcelApp.DisplayAlerts = true;
                ExcelApp.Quit();
            }
        }

        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void lblAbout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The About window is shown modally, owned by this window.
            Window us = new About();
            us.Owner = this;
            us.ShowDialog();

        }
        #endregion

        private class CVHeader : IValueConverter
        {

            #region IValueConverter 成员

            public object Convert(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
            {
                // value is the grid's HasItems, which is always a bool, so the direct cast holds.
                bool tmp = (bool)value;
                if (tmp)
                {
                    return DataGridHeadersVisibility.Column;
                }
                else
                {
                    return DataGridHeadersVisibility.None;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
            {
                // All these bindings are one-way, so ConvertBack is never needed and returns
                // Binding.DoNothing.
                return Binding.DoNothing;
            }

            #endregion

        }

        private class CVStacPanelIsEnable : IValueConverter
        {

            #region IValueConverter 成员

            public object Convert(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
            {
                // IsChecked is a nullable bool, and a null state maps to false, which disables the
                // panel.
                bool? input = value as bool?;
                return input ?? false;
            }

            public object ConvertBack(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }

            #endregion
        }


        private class CVTXTClear : IValueConverter
        {

            #region IValueConverter 成员

            public object Convert(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
            {
                // The value is ignored: any change of the source yields an empty string, which is
                // how switching the amount mode clears the column boxes.
                return string.Empty;
            }

            public object ConvertBack(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }

            #endregion
        }
    }
}
