/*
 * Shows and edits one RGB or RGBW lighting device. It copies the device into a static view model,
 * builds sixteen scene rows of generated controls, and sends configuration and live commands
 * through the device and scene managers. Replies come back on the UI thread through the status,
 * group and scene handlers, which update the controls and the cache. Scene values live in the
 * generated controls, named by scene number, until FindChildControls copies them into
 * viewModel.Scenes. Every send, save and close therefore calls it first. A static run counter and
 * an on flag drive a background loop that flashes the lamp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Business.SceneManage;
using System.Threading;
using DaliGatewayConfiguration.Views.Selector;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Common.ColorHelper;

namespace DaliGatewayConfiguration.Views.DeviceDetail
{
    /// <summary>
    /// DeviceRgbDetail.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceRgbDetail : Page
    {
        /// <summary>
        /// Channel and address of the shown device, captured once in the constructor; every command
        /// and cache lookup on the page uses them, and group replies for any other address are
        /// ignored.
        /// </summary>
        private string chl;
        private string adr;
        /// <summary>
        /// Static, so each new page replaces the model that earlier pages and their handlers see.
        /// </summary>
        public static DeviceDetailViewModel viewModel;
        private readonly ISendDeviceManage sendDeviceManage;
        private readonly ISendSceneManage sendSceneManage;
        /// <summary>
        /// Set by a mouse press on any scene row; on close it forces the discard prompt even when
        /// the cache comparison finds no difference.
        /// </summary>
        private bool isMouseDownScene = false;
        /// <summary>
        /// Shared with the flashing loop's background task: clearing isOn, or bumping flashRun,
        /// makes that loop stop sending at its next check.
        /// </summary>
        private static bool isOn = false;
        private static int flashRun;
        public DeviceRgbDetail(DeviceInfoViewModel deviceInfo)
        {
            sendDeviceManage = new SendDeviceManage();
            sendSceneManage = new SendSceneManage();
            InitializeComponent();

            // Serializing and then deserializing builds a new DeviceDetailViewModel from the
            // properties that share names with deviceInfo, so the page edits its own object rather
            // than the passed one.
            var serializer = new JavaScriptSerializer();
            var serializerStr = serializer.Serialize(deviceInfo);


            LogUtil.Info("【DeviceRgbDetail】" + serializerStr);
            viewModel = serializer.Deserialize<DeviceDetailViewModel>(serializerStr);

            chl = deviceInfo.Channel;
            adr = deviceInfo.DeviceAddress;
            //预定义
            //开灯颜色
            RgbaColor rgba = new RgbaColor(viewModel.OpenColour?.DataFrameSplit());
            viewModel.OpenColourModel.ColorR = rgba.R;
            viewModel.OpenColourModel.ColorG = rgba.G;
            viewModel.OpenColourModel.ColorB = rgba.B;
            viewModel.OpenColourModel.ColorA = rgba.A;
            viewModel.OpenColourModel.ColorW = rgba.W;
            viewModel.OpenColourModel.ColorHex = rgba.HexString;

            //离线颜色
            rgba = new RgbaColor(viewModel.OfflineColour?.DataFrameSplit());
            viewModel.OffColourModel.ColorR = rgba.R;
            viewModel.OffColourModel.ColorG = rgba.G;
            viewModel.OffColourModel.ColorB = rgba.B;
            viewModel.OffColourModel.ColorA = rgba.A;
            viewModel.OffColourModel.ColorW = rgba.W;
            viewModel.OffColourModel.ColorHex = rgba.HexString;


            // Bound only after both colour models are filled, so the first layout already shows
            // the stored colours.
            this.DataContext = viewModel;  // 设置DataContext

            viewModel.EcgDescription = deviceInfo.EcgDescription;
            // These receivers are plain assignments to static delegates, so only the most recently
            // built page gets config, scene and status replies.
            ReceiveDeviceManage.delegateDeviceConfig = SetDeviceConfig;
            ReceiveSceneManage.delegateDeviceScene = SetDeviceScene;
            ReceiveDeviceManage.delegateDeviceStatus = SetDeviceStatus;
            // Merges the current language dictionary so the page's resource lookups resolve in the
            // chosen language.
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            LoadDeviceDetailUi(deviceInfo);
            // Builds one button per group, marking those found in viewModel.Groups, and wires each
            // button to ButtonGroup_Click.
            CommonMethod.GroupButtons(GroupButtonPanel, viewModel.Groups, ButtonGroup_Click);
            // While the page is shown, group reads of its device reach it beside the groups page.
            Loaded += (sender, e) => ReceiveGroupManage.delegateDeviceGroupManage += SetDeviceGroup;
            // The group handler is added on Loaded and removed on Unloaded, so it is attached only
            // while the page is in the visual tree.
            Unloaded += (sender, e) => ReceiveGroupManage.delegateDeviceGroupManage -= SetDeviceGroup;

            viewModel.SwitchControl = LangHelper.Lang("lang2024010401");
        }

        /// <summary>
        /// Fills the brightness lists and builds the scene grid from deviceInfo.Scenes. It then
        /// sets the switch text, brightness and colour from the device's current state.
        /// </summary>
        private void LoadDeviceDetailUi(DeviceInfoViewModel deviceInfo)
        {

            // Keys run 0 to 100 in order, so a combo's SelectedIndex equals the percentage. The
            // page relies on this when it loads stored brightness as an index and when it sends or
            // saves SelectedIndex as the value.
            var brightnessOptions = new Dictionary<int, string>();
            for (int index = 0; index <= 100; index++)
            {
                brightnessOptions.Add(index, index.ToString() + " %");
            }

            viewModel.BrightnessControl = brightnessOptions;
            // Scene number for the generated rows: 0 to 15 over grid rows 1 to 4 and columns 1 to
            // 4. For example, i = 2 and j = 1 give scene 5 in row 2, column 2, labelled 6.
            var scno = 0;

            for (int i = 1; i < 5; i++)
            {
                var column = 1;
                for (int j = 0; j < 4; j++)
                {

                    // The stored scene whose No equals this scene number as text; if there is
                    // none, the row keeps its default, unchecked and empty state.
                    var scene = deviceInfo != null ? deviceInfo.Scenes.FirstOrDefault(f => f.No == scno.ToString()) : null;


                    var wrapPanel = new WrapPanel();
                    wrapPanel.VerticalAlignment = VerticalAlignment.Center;
                    // The control names end in the scene number; SetDeviceScene and
                    // FindChildControls find controls only by these exact prefixes, so renaming
                    // any of them breaks both.
                    wrapPanel.Name = "SceneWrapPanelTempe" + scno.ToString();
                    Grid.SetRow(wrapPanel, i);
                    Grid.SetColumn(wrapPanel, column);
                    // Any press inside the row counts as a scene edit for the close prompt.
                    wrapPanel.MouseDown += (sender, e) =>
                    {
                        this.isMouseDownScene = true;
                    };
                    //ch
                    var checkbox = new CheckBox();
                    // The Tag carries the scene number that FindChildControls uses to match the
                    // control to its entry in viewModel.Scenes.
                    checkbox.Tag = scno;
                    checkbox.Name = "SceneCheckBox" + scno.ToString();
                    checkbox.VerticalAlignment = VerticalAlignment.Center;
                    // Only enabled scenes start checked; a disabled stored scene also shows
                    // default brightness and colour below.
                    if (scene?.IsEnabled == 1)
                    {
                        checkbox.IsChecked = true;

                    }

                    // The handlers are attached after the initial IsChecked is set, so building
                    // the row does not run a scene read-back.
                    checkbox.Checked += CheckBox_Checked;
                    checkbox.Unchecked += CheckBox_Unchecked;
                    wrapPanel.Children.Add(checkbox);

                    var label = new Label();
                    label.VerticalAlignment = VerticalAlignment.Center;
                    label.Content = scno + 1;
                    label.Width = 30;
                    wrapPanel.Children.Add(label);


                    //sce
                    var brightnessComboBox = new ComboBox();
                    brightnessComboBox.HorizontalAlignment = HorizontalAlignment.Left;
                    brightnessComboBox.Width = 75;
                    brightnessComboBox.Height = 25;
                    brightnessComboBox.Name = "SceneBrightness" + scno.ToString();
                    brightnessComboBox.Tag = scno;
                    brightnessComboBox.ItemsSource = brightnessOptions;
                    brightnessComboBox.DisplayMemberPath = "Value";
                    // Index 0 is "0 %". An enabled scene with stored brightness replaces it, using
                    // the stored text directly as the index, so "40" selects "40 %".
                    brightnessComboBox.SelectedIndex = 0;
                    if (!string.IsNullOrEmpty(scene?.Brightness) && scene?.IsEnabled == 1)
                    {
                        brightnessComboBox.SelectedIndex = int.Parse(scene?.Brightness);
                    }

                    // Turns off item-based scrolling in the combo's scroll viewer, so its
                    // 101-entry drop-down scrolls by pixels.
                    brightnessComboBox.SetValue(ScrollViewer.CanContentScrollProperty, false);
                    wrapPanel.Children.Add(brightnessComboBox);
                    //rgb
                    var colourbutton = new Button();
                    colourbutton.Height = 25;
                    colourbutton.Width = 25;
                    colourbutton.Margin = new Thickness(2);
                    colourbutton.Tag = scno;
                    colourbutton.Name = "SceneButtonColour" + scno.ToString();
                    colourbutton.Click += ColorButton_Click;
                    // Only an enabled scene with a stored blue channel colours the button;
                    // otherwise it keeps the default button background.
                    if (!string.IsNullOrEmpty(scene?.ColourB) && scene?.IsEnabled == 1)
                    {
                        var color = new Color();
                        color.R = (byte)int.Parse(scene?.ColourR);
                        color.G = (byte)int.Parse(scene?.ColourG);
                        color.B = (byte)int.Parse(scene?.ColourB);
                        // Every scene model starts with ColourA 255, so a stored colour shows opaque.
                        color.A = (byte)(scene?.ColourA ?? 0);
                        colourbutton.Background = new SolidColorBrush(color);
                    }

                    wrapPanel.Children.Add(colourbutton);

                    //lab
                    var textBlock = new TextBlock();

                    // This text is the only place the row holds its full colour. FindChildControls
                    // later splits it on ';' and ':' to write the channels back, so its format
                    // decides what gets saved.
                    textBlock.Text = "";
                    textBlock.Name = "SceneColour" + scno.ToString();
                    textBlock.Tag = scno;
                    textBlock.VerticalAlignment = VerticalAlignment.Center;
                    textBlock.Width = 150;
                    if (!string.IsNullOrEmpty(scene?.ColourB) && scene?.IsEnabled == 1)
                    {
                        textBlock.Text = CommonMethod.ColourGRB(scene?.ColourR, scene?.ColourG, scene?.ColourB);  // 设置文本内容
                        // Colour type "3" gets the four-channel text including white; any other
                        // type gets R, G and B only.
                        if (viewModel.DeviceColourType == 3.ToString())
                        {
                            textBlock.Text = CommonMethod.ColourGRBW(scene?.ColourR, scene?.ColourG, scene?.ColourB, scene?.ColourW);  // 设置文本内容
                        }
                    }

                    wrapPanel.Children.Add(textBlock); // 将Text1添加到WrapPanel中

                    // Rows are added straight to ScenarioConfigGrid, which is where the scene
                    // lookups and the recursive read-back search.
                    ScenarioConfigGrid.Children.Add(wrapPanel);

                    column++;
                    scno++;
                }
            }

            #region 开关灯 
            //开灯亮度
            PowerOnBrightnessComb.ItemsSource = CommonMap.PowerOnBrightness();
            //最亮亮度
            MaxBrightnessComb.ItemsSource = brightnessOptions;
            //最低亮度
            MinBrightnessComb.ItemsSource = brightnessOptions;
            //关灯亮度
            PowerOffBrightnessComb.ItemsSource = CommonMap.PowerFailBrightness();
            #endregion

            #region 调色控制
            //亮度控制
            BrightnessControlComb.ItemsSource = brightnessOptions;
            // A missing or unparsable current brightness leaves 0, so the combo then shows "0 %".
            int.TryParse(deviceInfo.CurrentBrightness, out int currentBrightness);
            BrightnessControlComb.SelectedIndex = currentBrightness;
            #endregion

            #region 配光控制
            //渐变时间
            FadeTimeComb.ItemsSource = CommonMap.FadeTime;
            #endregion

            #region 设备控制
            //开关控制
            if (deviceInfo.SwitchStatus == DeviceSwitchEnum.OFF)
            {
                // If the status is neither ON nor OFF, the button keeps the text it has in the
                // markup.
                OpenControlBtn.Content = LangHelper.Lang("lang2023113022");
            }
            else if (deviceInfo.SwitchStatus == DeviceSwitchEnum.ON)
            {
                OpenControlBtn.Content = LangHelper.Lang("lang2023113023");
            }
            if (!string.IsNullOrEmpty(deviceInfo.CurrentColour))
            {
                // The current colour is split into channels for the hex shown in the colour
                // control, and the raw string is converted for the parameter text.
                var currentColour = deviceInfo.CurrentColour.ArraySplit();
                var rgba = new RgbaColor(currentColour);
                viewModel.ColourControlModel.ColorHex = rgba.HexString;
                viewModel.ColourControl = CommonMethod.ColourParameterView(deviceInfo.CurrentColour);
            }
            #endregion
        }
        #region ViewModel事件处理
        /// <summary>
        /// Each toggle re-reads every scene control, so viewModel.Scenes follows the check boxes as
        /// they change.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            FindChildControls(ScenarioConfigGrid);
        }

        /// <summary>
        /// Same full read-back on checking; it also creates scene entries for rows that have none
        /// yet.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            FindChildControls(ScenarioConfigGrid);
        }
        /// <summary>
        /// 按钮组点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonGroup_Click(object sender, RoutedEventArgs e)
        {
            // 获取按钮控件
            var button = sender as Button;
            // If the group's module type differs from this device's, or the group is not found in
            // the ETS data, removing the group is allowed directly. Adding it needs the user to
            // confirm in a dialog first. Declining changes nothing.
            if (CommonCacheMethod.EtsDataGroupInfo(button.Tag?.ToString())?.ModuleInstance?.UniqueType.IntToString() != viewModel.DeviceUniqueType)
            {
                // Brushes are compared by their text form, which holds the colour value, so any
                // DeepSkyBlue background counts as selected.
                if (button.Background.ToString() == new SolidColorBrush(Colors.DeepSkyBlue).ToString())
                {
                    button.Background = new SolidColorBrush(Colors.LightGray);
                    viewModel.Groups.Remove(viewModel.Groups.FirstOrDefault(f => f.ToString() == button.Tag.ToString()));
                    return;
                }

                // Reached only when adding a group of another type; the message box result decides
                // whether the add below goes ahead.
                if (!CustomMessageBox.Show(LangHelper.Lang("lang2024052702"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")).GetValueOrDefault())
                {
                    return;
                }
            }

            // Toggle: a selected button turns gray and drops the first group whose text equals its
            // Tag. An unselected one turns blue and adds the Tag.
            if (button.Background.ToString() == new SolidColorBrush(Colors.DeepSkyBlue).ToString())
            {
                button.Background = new SolidColorBrush(Colors.LightGray);
                viewModel.Groups.Remove(viewModel.Groups.FirstOrDefault(f => f.ToString() == button.Tag.ToString()));
                return;
            }
            // The add does not check for an existing entry, so the button colour is what keeps a
            // group from being listed twice.
            button.Background = new SolidColorBrush(Colors.DeepSkyBlue);
            viewModel.Groups.Add(button.Tag.ToString());

        }
        #endregion

        #region knx反馈处理
        /// <summary>
        /// 设置设备状态
        /// </summary>
        /// <param name="deviceInfoView"></param>
        public void SetDeviceStatus(DeviceInfoViewModel deviceInfoView)
        {
            // Replies may arrive off the UI thread, so the updates are sent through the
            // dispatcher. They repeat the constructor's handling of switch text, brightness index
            // and current colour.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (deviceInfoView.SwitchStatus == DeviceSwitchEnum.OFF)
                {
                    OpenControlBtn.Content = LangHelper.Lang("lang2023113022");
                }
                else if (deviceInfoView.SwitchStatus == DeviceSwitchEnum.ON)
                {
                    OpenControlBtn.Content = LangHelper.Lang("lang2023113023");
                }
                int.TryParse(deviceInfoView.CurrentBrightness, out int currentBrightness);
                BrightnessControlComb.SelectedIndex = currentBrightness;
                if (!string.IsNullOrEmpty(deviceInfoView.CurrentColour))
                {
                    var currentColour = deviceInfoView.CurrentColour.ArraySplit();
                    var rgba = new RgbaColor(currentColour);
                    viewModel.ColourControlModel.ColorHex = rgba.HexString;
                    viewModel.ColourControl = CommonMethod.ColourParameterView(deviceInfoView.CurrentColour);
                }
            });
        }
        /// <summary>
        /// A group read of this page's device: its groups, now in the cache, become the page's
        /// groups and re-colour the buttons.
        /// </summary>
        public void SetDeviceGroup(string groups, string adr)
        {
            // Runs on the UI thread because it rebuilds buttons; the reply's group text itself is
            // not read, the cache is.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the address is compared, so a reply for this address reaches the page
                // whatever channel sent it.
                if (adr != this.adr)
                {
                    return;
                }
                // Replaces the collection with the cached groups for this page's channel and
                // address, then redraws every group button from it.
                viewModel.Groups = new ObservableCollection<string>(CommonCacheMethod.DeviceInfo(chl, adr).Groups);
                CommonMethod.GroupButtons(GroupButtonPanel, viewModel.Groups, ButtonGroup_Click);
            });
        }
        /// <summary>
        /// 设置设备配置信息
        /// </summary>
        /// <param name="model"></param>
        public void SetDeviceConfig(DeviceInfoViewModel model)
        {
            // Only RGB and RGBW replies are applied; a reply for any other device type leaves the
            // page as it is.
            if (model.DeviceUniqueType == UniqueTypeEnum.RGBW || model.DeviceUniqueType == UniqueTypeEnum.RGB)
            {
                viewModel.PowerOnBrightness = model.PowerOnBrightness;
                viewModel.PowerOffBrightness = model.PowerOffBrightness;

                //开灯颜色
                viewModel.OpenColour = model.OpenColour;
                // Each colour frame is split into channels and copied into the model behind the
                // colour controls, the same way the constructor does it.
                RgbaColor rgba = new RgbaColor(model.OpenColour.DataFrameSplit());
                viewModel.OpenColourModel.ColorR = rgba.R;
                viewModel.OpenColourModel.ColorG = rgba.G;
                viewModel.OpenColourModel.ColorB = rgba.B;
                viewModel.OpenColourModel.ColorA = rgba.A;
                viewModel.OpenColourModel.ColorW = rgba.W;
                viewModel.OpenColourModel.ColorHex = rgba.HexString;

                //离线颜色
                viewModel.OfflineColour = model.OfflineColour;
                rgba = new RgbaColor(model.OfflineColour.DataFrameSplit());
                viewModel.OffColourModel.ColorR = rgba.R;
                viewModel.OffColourModel.ColorG = rgba.G;
                viewModel.OffColourModel.ColorB = rgba.B;
                viewModel.OffColourModel.ColorA = rgba.A;
                viewModel.OffColourModel.ColorW = rgba.W;
                viewModel.OffColourModel.ColorHex = rgba.HexString;

                // Fade time and the brightness limits are copied as received; the combos bound to
                // them show the new values.
                viewModel.FadeTime = model.FadeTime;
                viewModel.MinPhysicalBrightness = model.MinPhysicalBrightness;
                viewModel.MaxBrightness = model.MaxBrightness;
                viewModel.MinBrightness = model.MinBrightness;

                viewModel.EcgName = model.EcgName;
            }
        }
        /// <summary>
        /// 设置设备场景
        /// </summary>
        /// <param name="scenes"></param>
        public void SetDeviceScene(string scenes)
        {

            // All scene updates, including control changes, run on the UI thread through the
            // dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var children = ScenarioConfigGrid.Children;
                // Records are separated by '*', segments by ';', and key=value items by ','. The
                // parsed values are kept outside the loops, so a key missing from a later segment
                // keeps its earlier value.
                var sceneInfos = scenes.Split('*');
                var scsno = "";   //场景编号
                var chal = "";    //通道号
                var adr = "";       //设备地址
                var rgb = "";       //颜色
                var rgbw = "";      //颜色
                var enb = "";       //场景激活 0:不在场景中 1:在场景中
                var bt = "";
                foreach (var item in sceneInfos)
                {
                    if (!string.IsNullOrEmpty(item))
                    {

                        // Each non-empty record is split into segments, and each segment is parsed
                        // on its own.
                        var sceneInfo = item.Split(';');
                        //通道号 adr | 设备
                        foreach (var data in sceneInfo)
                        {
                            var itemData = data.Split(',');

                            // A segment with fewer than two comma items is skipped before any of
                            // its keys are read.
                            if (itemData.Length < 2)
                            {
                                continue;
                            }

                            foreach (var it in itemData)
                            {
                                var value = it.Split('=');
                                // Keys are matched exactly. An unknown key is ignored, and "cft"
                                // is read but not stored.
                                switch (value[0])
                                {
                                    case "scsno":
                                        scsno = value[1];
                                        break;
                                    case "chal":
                                        chal = value[1];
                                        break;
                                    // The check box is found through the current scsno, so "scsno"
                                    // must come before "enb" in the reply. For example,
                                    // "scsno=3,enb=1" checks SceneCheckBox3 in wrap panel
                                    // SceneWrapPanelTempe3.
                                    case "enb":
                                        {
                                            var wrap = "SceneWrapPanelTempe" + scsno;
                                            //panel
                                            //ch
                                            var panel = children.OfType<WrapPanel>().FirstOrDefault(b => b.Name == wrap);
                                            var check = "SceneCheckBox" + scsno;
                                            var checkBox = panel?.Children?.OfType<CheckBox>()?.FirstOrDefault(b => b.Name == check);
                                            checkBox.IsChecked = int.Parse(value[1].ToString()) == 1;
                                        }
                                        // Keeps enb as text; the brightness and colour updates
                                        // below apply only while it is "1".
                                        enb = value[1].ToString();
                                        break;
                                    case "adr":
                                        adr = value[1];
                                        break;
                                    case "cft":
                                        var cft = value[1];
                                        break;
                                    case "bt":
                                        bt = value[1];
                                        break;
                                    case "rgb":
                                        rgb = value[1];
                                        break;
                                    case "rgbw":
                                        rgbw = value[1];
                                        break;
                                }
                            }

                            // Brightness is set as the combo index, which equals the percentage;
                            // "bt=50" selects "50 %".
                            if (!string.IsNullOrEmpty(bt) && enb == "1")
                            {
                                var wrap = "SceneWrapPanelTempe" + scsno;

                                //ch
                                var panel = children.OfType<WrapPanel>().FirstOrDefault(b => b.Name == wrap);
                                var brightness = "SceneBrightness" + scsno;
                                var brightnessCombo = panel?.Children?.OfType<ComboBox>()?.FirstOrDefault(b => b.Name == brightness);
                                brightnessCombo.SelectedIndex = int.Parse(bt);
                            }

                            // RGB scene colour: the row text is rebuilt from split elements 1 to
                            // 3, skipping element 0.
                            if (!string.IsNullOrEmpty(rgb) && enb == "1")
                            {
                                var wrap = "SceneWrapPanelTempe" + scsno;

                                //panel
                                var panel = children.OfType<WrapPanel>().FirstOrDefault(b => b.Name == wrap);

                                //lab
                                var tempe = "SceneColour" + scsno;
                                var text = panel?.Children?.OfType<TextBlock>()?.FirstOrDefault(b => b.Name == tempe);
                                var rgbstring = rgb.ArraySplit();
                                text.Text = CommonMethod.ColourGRB(rgbstring[1], rgbstring[2], rgbstring[3]);
                                //cb
                                tempe = "SceneButtonColour" + scsno;
                                var cb = panel?.Children?.OfType<Button>()?.FirstOrDefault(b => b.Name == tempe);

                                // The button colour is read back from the text just written, so
                                // the button and text always show the same channels.
                                var sceneColour = new RgbaColor(text.Text.DataFrameSplit());
                                cb.Background = new SolidColorBrush(sceneColour.Color);
                            }

                            if (!string.IsNullOrEmpty(rgbw) && enb == "1")
                            {
                                var wrap = "SceneWrapPanelTempe" + scsno;


                                //panel
                                var panel = children.OfType<WrapPanel>().FirstOrDefault(b => b.Name == wrap);

                                //lab
                                var tempe = "SceneColour" + scsno;
                                var text = panel?.Children?.OfType<TextBlock>()?.FirstOrDefault(b => b.Name == tempe);
                                // RGBW scene colour: split elements 1 to 4 become R, G, B and W in
                                // the row text.
                                var rgbstring = rgbw.ArraySplit();
                                var colors = CommonMethod.ColourGRBW(rgbstring[1], rgbstring[2], rgbstring[3], rgbstring[4]);
                                text.Text = colors;
                                //cb
                                tempe = "SceneButtonColour" + scsno;
                                var cb = panel?.Children?.OfType<Button>()?.FirstOrDefault(b => b.Name == tempe);

                                // Only the colour parsed from the four-channel text tints the
                                // button; white shows only in the text.
                                var sceneColour = new RgbaColor(colors.DataFrameSplit());
                                cb.Background = new SolidColorBrush(sceneColour.Color);
                            }
                        }
                    }
                }

                // The cache is updated once, after all records, using the last channel, address
                // and scene number parsed; if that device is not cached, only the controls
                // changed.
                var device = CommonCacheMethod.DeviceInfo(chal, adr);
                if (device == null)
                {
                    return;
                }


                // Looks up the cached scene by number and creates one with only No set when none
                // exists.
                var scene = device.Scenes.FirstOrDefault(f => f.No == scsno);
                // RGB parts are used when present, otherwise RGBW parts; with neither, the split
                // gives too few parts, so the channels stay as they were.
                var scenecolors = !string.IsNullOrEmpty(rgb) ? rgb.ArraySplit() : rgbw.ArraySplit();
                if (scene == null)
                {

                    scene = new DeviceSceneModel()
                    {
                        No = scsno,
                    };

                }
                //先判断是否是rgbw
                if (scenecolors.Length > 3)
                {

                    // More than three parts means at least R, G and B at positions 1 to 3; a fifth
                    // part adds white.
                    scene.ColourR = scenecolors[1];
                    scene.ColourG = scenecolors[2];
                    scene.ColourB = scenecolors[3];
                }

                if (scenecolors.Length > 4)
                {
                    scene.ColourW = scenecolors[4];
                }

                // The enable flag and brightness text are copied as parsed; brightness stays text,
                // as the combos store it.
                scene.IsEnabled = int.Parse(enb);
                scene.Brightness = bt;

                // A newly made scene is added to the cached list only once; an existing one was
                // already updated in place.
                if (!device.Scenes.Contains(scene))
                {
                    device.Scenes.Add(scene);
                }

            });
        }

        #endregion



        /// <summary>
        /// 询问设备当前参数配置信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sends a request for the device's current configuration, giving the device type and
            // colour type from the view model.
            sendDeviceManage.AskDeviceConfigInfo(chl, adr, viewModel.DeviceType, viewModel.DeviceColourType);
        }

        /// <summary>
        /// 全部下发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendAllBtn_Click(object sender, RoutedEventArgs e)
        {
            // Works only for a device already in the cache; otherwise nothing is sent.
            var device = CommonCacheMethod.DeviceInfo(viewModel.Channel, viewModel.DeviceAddress);
            if (device == null)
            {
                return;
            }

            // Starts from a copy of the cached device and overwrites the fields the page edits, so
            // values the page does not show are sent as cached.
            var deviceModel = device.Clone();
            deviceModel.Channel = chl.ToString();
            deviceModel.DeviceAddress = viewModel.DeviceAddress;
            deviceModel.DeviceType = viewModel.DeviceType.StringToEnum<DeviceTypeEnum>();
            deviceModel.DeviceColourType = viewModel.DeviceColourType.StringToEnum<ColourTypeEnum>();

            // Power-on and power-off brightness come from the combos' selected values, not from
            // their indexes.
            deviceModel.PowerOnBrightness = PowerOnBrightnessComb.SelectedValue?.ToString();
            deviceModel.PowerOffBrightness = PowerOffBrightnessComb.SelectedValue?.ToString();
            // Unique type 2 builds three-channel colour strings and 3 builds four-channel ones;
            // any other type keeps the cached colours.
            if (int.Parse(viewModel.DeviceUniqueType) == 2)
            {
                deviceModel.OpenColour = CommonMethod.ColourGRB(viewModel.OpenColourModel.ColorR, viewModel.OpenColourModel.ColorG, viewModel.OpenColourModel.ColorB);
                deviceModel.OfflineColour = CommonMethod.ColourGRB(viewModel.OffColourModel.ColorR, viewModel.OffColourModel.ColorG, viewModel.OffColourModel.ColorB);
            }
            else if (int.Parse(viewModel.DeviceUniqueType) == 3)
            {
                deviceModel.OpenColour = CommonMethod.ColourGRBW(viewModel.OpenColourModel.ColorR, viewModel.OpenColourModel.ColorG, viewModel.OpenColourModel.ColorB, viewModel.OpenColourModel.ColorW);
                deviceModel.OfflineColour = deviceModel.OfflineColour = CommonMethod.ColourGRBW(viewModel.OffColourModel.ColorR, viewModel.OffColourModel.ColorG, viewModel.OffColourModel.ColorB, viewModel.OffColourModel.ColorW);
            }



            // The fade time is sent as the combo index, not as the displayed text.
            deviceModel.FadeTime = FadeTimeComb.SelectedIndex.ToString();
            deviceModel.MaxBrightness = MaxBrightnessComb.SelectedValue?.ToString();
            deviceModel.MinBrightness = MinBrightnessComb.SelectedValue?.ToString();
            deviceModel.Enable = "1";

            //修改物联网地址卡
            var addressCardValue = sendDeviceManage.AddressCardChange(chl, deviceModel.DeviceAddress, adr);
            // The address-card change returns the address to send under; an empty result stops the
            // send before anything goes out.
            if (string.IsNullOrEmpty(addressCardValue))
            {
                return;
            }
            deviceModel.DeviceAddress = addressCardValue;
            // Copies the group list so later toggles on the page do not change the model being
            // sent.
            deviceModel.Groups = viewModel.Groups.ToList();


            // Must run before the scenes are taken, or the latest edits in the scene controls
            // would not be sent.
            FindChildControls(ScenarioConfigGrid);

            // The sent model and the view model share the same scene list object.
            deviceModel.Scenes = viewModel.Scenes;
            deviceModel.DimmingCurve = viewModel.DimmingCurve;

            sendDeviceManage.SetDeviceConfig(deviceModel, false);


            // After sending, the cache is overwritten from the view model, so a later close
            // compares against what was just sent.
            CommonMethod.ViewModelUpdateCacheModel(viewModel);

        }

        /// <summary>
        /// 读取场景控件的配置
        /// </summary>
        /// <param name="parent"></param>
        private void FindChildControls(DependencyObject parent)
        {
            // Walks the visual tree under parent and writes each scene control's state into
            // viewModel.Scenes by its Tag number.
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var test = child as FrameworkElement;
                if (test != null)
                {
                    if (test != null)
                    {

                  
                        // Within a row the check box comes before the combo and text, so this
                        // branch creates the scene entry that the two branches below look up by
                        // No.
                        if (test.Name.Contains("SceneCheckBox"))
                        {
                            var control = test as CheckBox;
                            var scsno = control.Tag?.ToString();
                            // A row with no scene yet gets a new entry holding only its number and
                            // check state.
                            var viewScene = viewModel.Scenes.FirstOrDefault(f => f.No == scsno);
                            if (viewScene == null)
                            {
                                var scene = new DeviceSceneModel()
                                {
                                    No = control.Tag?.ToString(),
                                    IsEnabled = control.IsChecked.Value ? 1 : 0,
                                };
                                viewModel.Scenes.Add(scene);
                            }
                            else
                            {
                                viewScene.IsEnabled = control.IsChecked.Value ? 1 : 0;
                            }
                        }
                        else if (test.Name.Contains("SceneBrightness"))
                        {
                            var control = test as ComboBox;
                            var scsno = control.Tag?.ToString();
                            // Brightness is stored as the selected index, which equals the
                            // percentage.
                            viewModel.Scenes.FirstOrDefault(f => f.No == scsno).Brightness = control.SelectedIndex.ToString();
                        }
                        else if (test.Name.Contains("SceneColour"))
                        {
                            var control = test as TextBlock;
                            var scsno = control.Tag?.ToString();
                            var viewScene = viewModel.Scenes.FirstOrDefault(f => f.No == scsno);

                            // For a text split into parts such as "R:10", "G:20" and "B:30", the
                            // values after ':' become channels 10, 20 and 30. A fourth part sets
                            // white. An empty text gives one part and leaves the colours as they
                            // were.
                            string[] colors = control.Text.Split(';');
                            if (colors.Length > 2)
                            {
                                viewScene.ColourR = colors[0].Split(':')[1];
                                viewScene.ColourG = colors[1].Split(':')[1];
                                viewScene.ColourB = colors[2].Split(':')[1];
                            }

                            if (colors.Length > 3)
                            {
                                viewScene.ColourW = colors[3].Split(':')[1];
                            }
                        }

                        

                        // Searches only inside unnamed elements and scene wrap panels, so controls
                        // under other named elements are never read.
                        if (string.IsNullOrEmpty(test.Name) || test.Name.Contains("SceneWrapPanel"))
                        {
                            FindChildControls(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取颜色配置
        /// </summary>
        /// <param name="func"></param>
        /// <param name="colour"></param>
        /// <param name="isVisibility"></param>
        private void GetColor(Action<ColourModel> func, ColourModel colour, Visibility isVisibility = Visibility.Collapsed)
        {
            // 创建一个新的 Window 对象
            Window window = new Window();
            // 创建对话框类对象
            var control = new ColorPickerRgb(new ShowDialogModel()
            {
                IsVisibility = isVisibility,
                Chl = chl,
                Adr = adr,
                DeviceType = (UniqueTypeEnum)int.Parse(viewModel.DeviceColourType),
                LastTimeColourVal = colour
            });
            // Each value the picker reports is handed to func at once; ShowDialog below blocks
            // until the window closes.
            control.colorValueChanged += (color) =>
            {
                func(color);
            };
            // 将自定义控件作为 Window 的内容
            window.Content = control;
            window.Width = 350;
            window.Height = 300;
            window.WindowStyle = WindowStyle.SingleBorderWindow;
            window.ResizeMode = ResizeMode.NoResize;
            window.Icon = null;
            // The window opens at the centre of the screen with a fixed size and no resizing.
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // 显示窗口
            window.ShowDialog();
        }


        /// <summary>
        /// 颜色控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColourControlModelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Picker results replace the live colour model. Unique type 2 or 3 picks the three- or
            // four-channel parameter text; other types keep the old text.
            Action<ColourModel> func = (ColourModel colour) =>
            {

                viewModel.ColourControlModel = colour;
                if (int.Parse(viewModel.DeviceUniqueType) == 2)
                {
                    viewModel.ColourControl = CommonMethod.ColourGRB(colour.ColorR, colour.ColorG, colour.ColorB);
                }
                else if (int.Parse(viewModel.DeviceUniqueType) == 3)
                {
                    viewModel.ColourControl = CommonMethod.ColourGRBW(colour.ColorR, colour.ColorG, colour.ColorB, colour.ColorW);
                }
            };
            // Only this picker is opened with Visibility.Visible; the open and offline pickers use
            // the Collapsed default.
            GetColor(func, viewModel.ColourControlModel, Visibility.Visible);
        }


        /// <summary>
        /// 开灯颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenColourBtn_Click(object sender, RoutedEventArgs e)
        {
            // The chosen colour becomes both the bound model and the open-colour string that
            // SendAllBtn_Click and the cache read.
            Action<ColourModel> func = (ColourModel colour) =>
            {

                viewModel.OpenColourModel = colour;
                if (int.Parse(viewModel.DeviceUniqueType) == 2)
                {
                    viewModel.OpenColour = CommonMethod.ColourGRB(colour.ColorR, colour.ColorG, colour.ColorB);
                }
                else if (int.Parse(viewModel.DeviceUniqueType) == 3)
                {
                    viewModel.OpenColour = CommonMethod.ColourGRBW(colour.ColorR, colour.ColorG, colour.ColorB, colour.ColorW);
                }
            };
            GetColor(func, viewModel.OpenColourModel);
        }

        /// <summary>
        /// 离线颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OffLineColourBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same as the open colour, for the offline colour model and its string.
            Action<ColourModel> func = (ColourModel colour) =>
            {
                viewModel.OffColourModel = colour;
                if (int.Parse(viewModel.DeviceUniqueType) == 2)
                {
                    viewModel.OfflineColour = CommonMethod.ColourGRB(colour.ColorR, colour.ColorG, colour.ColorB);
                }
                else if (int.Parse(viewModel.DeviceUniqueType) == 3)
                {
                    viewModel.OfflineColour = CommonMethod.ColourGRBW(colour.ColorR, colour.ColorG, colour.ColorB, colour.ColorW);
                }
            };
            GetColor(func, viewModel.OffColourModel);
        }


        /// <summary>
        /// Opens the picker from a scene row's colour button and writes the result into that row's
        /// text and button.
        /// </summary>
        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var color = new Color();
            Action<ColourModel> action = (ColourModel colour) =>
            {
                // The button's own row is searched, and only the text whose name ends in this Tag
                // number gets the colour text.
                var scsno = button.Tag.ToString();
                foreach (var item in ((WrapPanel)button.Parent).Children)
                {
                    if (item is TextBlock)
                    {
                        var label = item as TextBlock;
                        if (label.Name == "SceneColour" + scsno)
                        {
                            if (int.Parse(viewModel.DeviceUniqueType) == 2)
                            {
                                label.Text = CommonMethod.ColourGRB(colour.ColorR, colour.ColorG, colour.ColorB);
                            }
                            else if (int.Parse(viewModel.DeviceUniqueType) == 3)
                            {
                                label.Text = CommonMethod.ColourGRBW(colour.ColorR, colour.ColorG, colour.ColorB, colour.ColorW);
                            }
                        }

                        // Only R, G, B and alpha reach the button brush; white appears only in the
                        // text that FindChildControls reads.
                        color.A = (byte)(colour.ColorA);
                        color.B = (byte)(colour.ColorB);
                        color.G = (byte)(colour.ColorG);
                        color.R = (byte)(colour.ColorR);
                        button.Background = new SolidColorBrush(color);
                    }
                }
            };


            // 获取当前按钮背景颜色
            SolidColorBrush brush = button.Background as SolidColorBrush;
            // 获取颜色
            color = brush.Color;

            // The current button colour is the picker's starting value; white is not carried over.
            ColourModel lastColour = new ColourModel();
            lastColour.ColorA = color.A;
            lastColour.ColorR = color.R;
            lastColour.ColorB = color.B;
            lastColour.ColorG = color.G;
            GetColor(action, lastColour);

        }

        private void CloseDeviceDetail_Click(object sender, RoutedEventArgs e)
        {
            // Reads the scene controls first, so the cache comparison sees unsaved scene edits.
            FindChildControls(ScenarioConfigGrid);
            // Unsaved changes ask before closing, and declining keeps the page open. With no
            // changes, a mouse press on any scene row also asks.
            if (!CommonMethod.IsUpdateModelCacheModel(viewModel, viewModel.Groups.ToList(), viewModel.Scenes))
            {
                if (!CustomMessageBox.Show(LangHelper.Lang("lang2024111201")))
                {
                    return;
                }
            }
            else
            {

                if (this.isMouseDownScene)
                {
                    if (!CustomMessageBox.Show(LangHelper.Lang("lang2024111201")))
                    {
                        return;
                    }
                }
            }


            // The page is only hidden, so it stays in memory; its static receivers remain set
            // until another page replaces them.
            this.Visibility = Visibility.Collapsed;
            // Clearing the flags ends the flashing loop at its next check; if the flashing label
            // is showing, an off command is sent and the label is reset.
            isOn = false;
            SendMessage.IsFlashing = false;
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "0", DeviceStaticType.Control);
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
            }
        }


        /// <summary>
        /// 开关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button text is the only switch state; showing the ON text sends off ("0"), any
            // other text sends on ("1").
            if (OpenControlBtn.Content.ToString() == LangHelper.Lang("lang2023113023"))
            {
                sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "0", DeviceStaticType.Control);
                OpenControlBtn.Content = LangHelper.Lang("lang2023113022");
            }
            else
            {
                sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "1", DeviceStaticType.Control);
                OpenControlBtn.Content = LangHelper.Lang("lang2023113023");
            }
        }


        private void FlashingLightsControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The flag is raised before the branch, and the stop branch clears it again.
            SendMessage.IsFlashing = true;
            // The button text tells whether flashing is running: the stop text stops it and sends
            // off, anything else starts a new loop.
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                isOn = false;
                SendMessage.IsFlashing = false;
                sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "0", DeviceStaticType.Control);
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
            }
            else
            {
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102104");
                isOn = true;
                // Each start has its own run number, so a loop still sleeping from an earlier start
                // ends instead of running beside this one.
                int run = ++flashRun;
                // Each cycle sends on, waits 3 s, sends off and waits 3 s. Both flags are checked
                // before every send, so a stop during a wait sends nothing more.
                Task.Run(() =>
                {
                    while (isOn && run == flashRun)
                    {
                        if (isOn && run == flashRun)
                        {
                            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "1", DeviceStaticType.Control);
                        }
                        Thread.Sleep(3000);
                        if (isOn && run == flashRun)
                        {
                            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "0", DeviceStaticType.Control);
                        }
                        Thread.Sleep(3000);
                    }
                });
            }
        }

        private void BrightnessControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sends the selected index as the brightness value, which equals the percentage.
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "bt", $"{BrightnessControlComb.SelectedIndex}", DeviceStaticType.Control);
        }

        private void ColourControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The command key is the lower-case name of the colour type. RGB devices get "rgb" and
            // three channels, and any other type gets "rgbw" and four.
            var rgbw = ColourTypeEnum.RGBW.ToString().ToLower();
            // For R 255, G 0, B 10 and W 5 this builds "|255|0|10|5"; the RGB form drops the last
            // part.
            var rgb = $"|{viewModel.ColourControlModel.ColorR}|{viewModel.ColourControlModel.ColorG}|{viewModel.ColourControlModel.ColorB}|{viewModel.ColourControlModel.ColorW}";
            if (viewModel.DeviceColourType.ObjectToEnum<ColourTypeEnum>() == ColourTypeEnum.RGB)
            {
                rgbw = ColourTypeEnum.RGB.ToString().ToLower();
                rgb = $"|{viewModel.ColourControlModel.ColorR}|{viewModel.ColourControlModel.ColorG}|{viewModel.ColourControlModel.ColorB}";
            }

            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, rgbw, rgb, DeviceStaticType.Control);
        }


        /// <summary>
        /// Sends command key "rc" with value 0; the Down button sends the same key with 1.
        /// </summary>
        private void AdjustControlUp_Click(object sender, RoutedEventArgs e)
        {
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "rc", "0", DeviceStaticType.Control);
        }

        private void AdjustControlDown_Click(object sender, RoutedEventArgs e)
        {
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "rc", "1", DeviceStaticType.Control);
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Reads the scene controls, saves them to the cached device and view model, then sends
            // the cached device's scene configuration.
            FindChildControls(ScenarioConfigGrid);
            var device = CommonCacheMethod.DeviceInfo(viewModel.Channel, viewModel.DeviceAddress);
            // The cached device takes the same list object as the view model, so later read-backs
            // also change the cached scenes.
            device.Scenes = viewModel.Scenes;
            CommonMethod.ViewModelUpdateCacheModel(viewModel);
            sendSceneManage.DeviceSceneConfig(device);
        }
    }
}
