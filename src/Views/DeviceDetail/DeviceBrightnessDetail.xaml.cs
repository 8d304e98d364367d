/*
 * Shows and edits one dimmable device in a WPF page. The constructor copies the passed device info
 * into a static DeviceDetailViewModel, builds a 4×4 grid of scene cells and fills the setting
 * combos. Outgoing commands go through sendDeviceManage and sendSceneManage. Replies come back
 * through static delegates on ReceiveDeviceManage, ReceiveSceneManage and ReceiveGroupManage, and
 * these update the view model, the scene grid and the cached device. FindChildControls copies the
 * grid's checkbox and combo state into viewModel.Scenes, and the save, scene-send and close
 * handlers call it first. The switch and flash buttons keep their state only as their content
 * text, compared against language strings.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Business.SceneManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Views.DeviceDetail
{
    public partial class DeviceBrightnessDetail : Page
    {
        /// <summary>
        /// Channel and address of the page's device; every command is sent with them, and group
        /// replies are filtered by adr.
        /// </summary>
        private string chl;
        private string adr;
        /// <summary>
        /// Static, so building another page replaces the view model that every handler of this
        /// class reads and writes.
        /// </summary>
        public static DeviceDetailViewModel viewModel;
        private readonly ISendDeviceManage sendDeviceManage;
        private readonly ISendSceneManage sendSceneManage;
        /// <summary>
        /// Set by a mouse press on any scene cell. On close it forces a confirmation even when the
        /// cache comparison reports no change.
        /// </summary>
        private bool isMouseDownScene;
        public DeviceBrightnessDetail(DeviceInfoViewModel deviceInfo)
        {
            sendDeviceManage = new SendDeviceManage();
            sendSceneManage = new SendSceneManage();
            InitializeComponent();
            // The JSON round trip builds a separate DeviceDetailViewModel from the properties that
            // match by name, so the page edits this copy and not the passed deviceInfo.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string json = serializer.Serialize(deviceInfo);
            LogUtil.Info("【DeviceBrightnessDetail】" + json);
            viewModel = serializer.Deserialize<DeviceDetailViewModel>(json);
            chl = deviceInfo.Channel;
            adr = deviceInfo.DeviceAddress;
            DataContext = viewModel;
            viewModel.EcgDescription = deviceInfo.EcgDescription;
            // Plain assignment replaces any earlier handler, so only the most recently built page
            // receives config, scene and status replies. The group handler is instead added and
            // removed around Loaded and Unloaded.
            ReceiveDeviceManage.delegateDeviceConfig = SetDeviceConfig;
            ReceiveSceneManage.delegateDeviceScene = SetDeviceScene;
            ReceiveDeviceManage.delegateDeviceStatus = SetDeviceStatus;
            Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            LoadDeviceDetailUi(deviceInfo);
            CommonMethod.GroupButtons(GroupButtonPanel, viewModel.Groups, ButtonGroup_Click);
            // While the page is shown, group reads of its device reach it beside the groups page.
            Loaded += (sender, e) => ReceiveGroupManage.delegateDeviceGroupManage += SetDeviceGroup;
            Unloaded += (sender, e) => ReceiveGroupManage.delegateDeviceGroupManage -= SetDeviceGroup;
            viewModel.SwitchControl = LangHelper.Lang("lang2024010401");
        }
        private void LoadDeviceDetailUi(DeviceInfoViewModel deviceInfo)
        {
            // Key and list position are both the percentage, so a combo's SelectedIndex is the
            // brightness itself; for example, index 42 shows "42 %". The same map backs the scene,
            // max, min and control combos.
            Dictionary<int, string> keyValuePairs = new Dictionary<int, string>();
            for (int i = 0; i <= 100; i++)
            {
                keyValuePairs.Add(i, i.ToString() + " %");
            }
            viewModel.BrightnessControl = keyValuePairs;
            int index = 0;
            // Rows 1–4 and columns 1–4 give scene indexes 0–15, so row 0 and column 0 of the grid
            // stay free. For example, index 5 is the second cell of row 2 and lands at row 2,
            // column 2.
            for (int rowIndex = 1; rowIndex < 5; rowIndex++)
            {
                int columnIndex = 1;
                for (int i = 0; i < 4; i++)
                {
                    // Saved scenes are matched by No equal to the 0-based index, while the label
                    // shows index + 1.
                    var device = deviceInfo != null ? deviceInfo.Scenes.FirstOrDefault(f => f.No == index.ToString()) : null;
                    WrapPanel wrap = new WrapPanel();
                    // These names are the lookup keys. SetDeviceScene finds cells by
                    // "SceneWrapPanelBri" plus the scene number, and FindChildControls matches
                    // "SceneCheckBox" and "SceneBrightness" and descends only into panels whose
                    // name contains "SceneWrapPanel".
                    wrap.Name = "SceneWrapPanelBri" + index.ToString();
                    Grid.SetRow(wrap, rowIndex);
                    Grid.SetColumn(wrap, columnIndex);
                    wrap.MouseDown += (sender, e) => { isMouseDownScene = true; };


                    CheckBox check = new CheckBox();
                    check.Tag = index;
                    check.Name = "SceneCheckBox" + index.ToString();
                    check.VerticalAlignment = VerticalAlignment.Center;
                    // IsChecked is set before the Checked and Unchecked handlers are attached, so
                    // the initial state does not trigger a scene sync.
                    if (device?.IsEnabled == 1)
                    {
                        check.IsChecked = true;
                    }
                    check.Checked += CheckBox_Checked;
                    check.Unchecked += CheckBox_Unchecked;
                    wrap.Children.Add(check);
                    Label label = new Label();
                    label.VerticalAlignment = VerticalAlignment.Center;
                    label.Content = index + 1;
                    label.Width = 30;
                    wrap.Children.Add(label);
                    ComboBox combo = new ComboBox();
                    combo.HorizontalAlignment = HorizontalAlignment.Left;
                    combo.Width = 75;
                    combo.Height = 25;
                    combo.Name = "SceneBrightness" + index.ToString();
                    combo.Tag = index;
                    combo.ItemsSource = keyValuePairs;
                    combo.DisplayMemberPath = "Value";
                    combo.SelectedIndex = 0;
                    combo.SetValue(ScrollViewer.CanContentScrollProperty, false);
                    // The combo stays at 0 % unless the scene is enabled and has a brightness. The
                    // stored string is used as the item index, so "60" selects "60 %".
                    if (!string.IsNullOrEmpty(device?.Brightness) && device?.IsEnabled == 1)
                    {
                        combo.SelectedIndex = int.Parse(device?.Brightness);
                    }
                    wrap.Children.Add(combo);
                    ScenarioConfigGrid.Children.Add(wrap);
                    columnIndex++;
                    index++;
                }
            }
            PowerOnBrightnessComb.ItemsSource = CommonMap.PowerOnBrightness();
            MaxBrightnessComb.ItemsSource = keyValuePairs;
            MinBrightnessComb.ItemsSource = keyValuePairs;
            PowerOffBrightnessComb.ItemsSource = CommonMap.PowerFailBrightness();
            BrightnessControlComb.ItemsSource = keyValuePairs;
            // TryParse leaves 0 for an empty or non-numeric value, so the control combo then shows
            // 0 %.
            int.TryParse(deviceInfo.CurrentBrightness, out int value);
            BrightnessControlComb.SelectedIndex = value;
            FadeTimeComb.ItemsSource = CommonMap.FadeTime;
            // Only OFF and ON change the button text; any other status leaves the content the page
            // already has.
            if (deviceInfo.SwitchStatus == DeviceSwitchEnum.OFF)
            {
                OpenControlBtn.Content = LangHelper.Lang("lang2023113022");

            }
            else if (deviceInfo.SwitchStatus == DeviceSwitchEnum.ON)
            {
                OpenControlBtn.Content = LangHelper.Lang("lang2023113023");
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Any checkbox change re-reads the whole grid into viewModel.Scenes, not just the
            // toggled scene.
            FindChildControls(ScenarioConfigGrid);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            FindChildControls(ScenarioConfigGrid);
        }

        public void SetDeviceStatus(DeviceInfoViewModel deviceInfoView)
        {
            // Invoke runs the update on the UI thread and blocks the calling thread until it
            // finishes.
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
                int.TryParse(deviceInfoView.CurrentBrightness, out int value);
                BrightnessControlComb.SelectedIndex = value;
            });
        }

        /// <summary>
        /// Whether a group is selected is read from the button's background colour. When the
        /// group's module unique type differs from this device's type, deselecting happens at once,
        /// but selecting needs a confirmation; a closed box (null) counts as no. Groups of the same
        /// type toggle without asking.
        /// </summary>
        private void ButtonGroup_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (CommonCacheMethod.EtsDataGroupInfo(btn.Tag?.ToString())?.ModuleInstance
                ?.UniqueType.IntToString() !=
                viewModel.DeviceUniqueType)
            {
                if (btn.Background.ToString() == new SolidColorBrush(Colors.DeepSkyBlue).ToString())
                {
                    btn.Background = new SolidColorBrush(Colors.LightGray);
                    // If no matching entry exists, FirstOrDefault yields null and Remove changes
                    // nothing.
                    viewModel.Groups.Remove(viewModel.Groups.FirstOrDefault(f => f.ToString() == btn.Tag.ToString()));
                    return;
                }

                if (!CustomMessageBox.Show(LangHelper.Lang("lang2024052702"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")).GetValueOrDefault())
                {
                    return;
                }
            }
            if (btn.Background.ToString() == new SolidColorBrush(Colors.DeepSkyBlue).ToString())
            {
                btn.Background = new SolidColorBrush(Colors.LightGray);
                viewModel.Groups.Remove(viewModel.Groups.FirstOrDefault(f => f.ToString() == btn.Tag.ToString()));
            }
            else
            {
                // Adding and removing keep viewModel.Groups in step with the button colours.
                // SendAllBtn_Click later sends this list.
                btn.Background = new SolidColorBrush(Colors.DeepSkyBlue);
                viewModel.Groups.Add(btn.Tag.ToString());

            }


        }
        /// <summary>
        /// A group read of this page's device: its groups, now in the cache, become the page's
        /// groups and re-colour the buttons.
        /// </summary>
        public void SetDeviceGroup(string groups, string adr)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the address is compared; replies for other addresses leave the page
                // unchanged.
                if (adr != this.adr)
                {
                    return;
                }
                // The group list is replaced by a fresh collection from the cached device, and the
                // buttons are rebuilt to match it.
                viewModel.Groups = new ObservableCollection<string>(CommonCacheMethod.DeviceInfo(chl, adr).Groups);
                CommonMethod.GroupButtons(GroupButtonPanel, viewModel.Groups, ButtonGroup_Click);
            });
        }
        public void SetDeviceConfig(DeviceInfoViewModel model)
        {
            // Replies for a device of another type than this page's are ignored.
            if (model.DeviceUniqueType.IntToString() != viewModel.DeviceUniqueType)
            {
                return;
            }
            // Only the setting fields are copied; groups, scenes and switch state stay as they
            // are.
            viewModel.PowerOnBrightness = model.PowerOnBrightness;
            viewModel.PowerOffBrightness = model.PowerOffBrightness;
            viewModel.FadeTime = model.FadeTime;
            viewModel.MinPhysicalBrightness = model.MinPhysicalBrightness;
            viewModel.MaxBrightness = model.MaxBrightness;
            viewModel.MinBrightness = model.MinBrightness;
            viewModel.EcgName = model.EcgName;
        }
        public void SetDeviceScene(string scenes)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Records are split on '*', then on ';', then into ','-separated key=value fields.
                // For example, "scsno=3,chal=0,adr=5,enb=1,bt=60" checks cell 3, sets its combo to
                // 60 % and updates the cached scene.
                string[] Scenes = scenes.Split('*');
                string scsno = "";
                string chal = "";
                string adr = "";
                string enb = "";
                string bt = "";
                // These variables live outside the loops, so a field missing from a record keeps
                // the value from the previous record. The "enb" case uses the current scsno, so
                // scsno must come before enb in a record.
                foreach (string sceneStr in Scenes)
                {
                    if (!string.IsNullOrEmpty(sceneStr))
                    {
                        foreach (var scene in sceneStr.Split(';'))
                        {
                            string[] keyvalues = scene.Split(',');
                            // Parts with fewer than two fields are skipped entirely, including the
                            // cache update.
                            if (keyvalues.Length >= 2)
                            {
                                foreach (var keyvalue in keyvalues)
                                {
                                    String[] item = keyvalue.Split('=');
                                    switch (item[0])
                                    {
                                        case "scsno":
                                            scsno = item[1];
                                            break;
                                        case "chal":
                                            chal = item[1];
                                            break;
                                        case "enb":
                                            string wrap = "SceneWrapPanelBri" + scsno;
                                            var panels = ScenarioConfigGrid.Children.OfType<WrapPanel>()?.FirstOrDefault(b => b.Name == wrap);
                                            string check = "SceneCheckBox" + scsno;
                                            var checkBox = panels?.Children?.OfType<CheckBox>()?.FirstOrDefault(b => b.Name == check);
                                            // Changing IsChecked fires CheckBox_Checked or
                                            // CheckBox_Unchecked, which re-syncs viewModel.Scenes
                                            // from the grid.
                                            checkBox.IsChecked = int.Parse(item[1].ToString()) == 1;
                                            enb = item[1].ToString();
                                            break;
                                        case "adr":
                                            adr = item[1];
                                            break;
                                        case "cft":
                                            string cftValue = item[1];
                                            break;
                                        case "bt":
                                            bt = item[1];
                                            break;
                                    }
                                }
                                // Brightness is applied only for enabled scenes with a value, the
                                // same rule the grid uses when it is built.
                                if (!string.IsNullOrEmpty(bt))
                                {
                                    if (enb == "1")
                                    {
                                        string wrap = "SceneWrapPanelBri" + scsno;
                                        var panels = ScenarioConfigGrid.Children.OfType<WrapPanel>()?.FirstOrDefault(b => b.Name == wrap);
                                        string brightness = "SceneBrightness" + scsno;
                                        var combo = panels?.Children.OfType<ComboBox>().FirstOrDefault(b => b.Name == brightness);
                                        combo.SelectedIndex = int.Parse(bt);
                                    }
                                }
                                // Each record updates the cached device's scene.
                                SetCachedScene(chal, adr, scsno, enb, bt);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Looks up the cached device by channel and address and does nothing if it is absent.
        /// Otherwise it updates the scene whose No equals scsno, or appends a new one; enb must be
        /// an integer string.
        /// </summary>
        private void SetCachedScene(string chal, string adr, string scsno, string enb, string bt)
        {
            var model = CommonCacheMethod.DeviceInfo(chal, adr);
            if (model == null)
            {
                return;
            }
            var device = model.Scenes.FirstOrDefault(f => f.No == scsno);
            if (device == null)
            {
                device = new DeviceSceneModel
                {
                    No = scsno,
                    IsEnabled = int.Parse(enb),
                    Brightness = bt
                };
                model.Scenes.Add(device);
            }
            device.IsEnabled = int.Parse(enb);
            device.Brightness = bt;
        }

        private void DeviceInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // The reply arrives later through SetDeviceConfig.
            sendDeviceManage.AskDeviceConfigInfo(chl, adr, viewModel.DeviceType, viewModel.DeviceColourType);
        }
        /// <summary>
        /// Starts from a clone of the cached device and overrides it with the page's current
        /// values. The grid is synced first so the scenes sent are the ones on screen, and after
        /// sending, the cache is updated from the view model.
        /// </summary>
        private void SendAllBtn_Click(object sender, RoutedEventArgs e)
        {
            var model = CommonCacheMethod.DeviceInfo(viewModel.Channel, viewModel.DeviceAddress);
            if (model == null)
            {
                return;
            }
            DeviceInfoViewModel deviceSave = model.Clone();
            deviceSave.Channel = chl.ToString();
            deviceSave.DeviceAddress = viewModel.DeviceAddress;
            deviceSave.DeviceType = viewModel.DeviceType.StringToEnum<DeviceTypeEnum>();
            deviceSave.DeviceColourType = viewModel.DeviceColourType.StringToEnum<ColourTypeEnum>();
            deviceSave.PowerOnBrightness = PowerOnBrightnessComb.SelectedValue?.ToString();
            deviceSave.PowerOffBrightness = PowerOffBrightnessComb.SelectedValue?.ToString();
            // Fade time is sent as the combo's position, while the other settings are sent as the
            // combo's SelectedValue.
            deviceSave.FadeTime = FadeTimeComb.SelectedIndex.ToString();
            deviceSave.MaxBrightness = MaxBrightnessComb.SelectedValue?.ToString();
            deviceSave.MinBrightness = MinBrightnessComb.SelectedValue?.ToString();
            deviceSave.Enable = "1";
            deviceSave.Groups = viewModel.Groups.ToList();

            FindChildControls(ScenarioConfigGrid);
            deviceSave.Scenes = viewModel.Scenes;
            deviceSave.DimmingCurve = viewModel.DimmingCurve;
            sendDeviceManage.SetDeviceConfig(deviceSave);
            CommonMethod.ViewModelUpdateCacheModel(viewModel);

        }

        /// <summary>
        /// Walks the visual tree below parent. It recurses only into unnamed elements and scene
        /// wrap panels, so controls under other named elements are not reached.
        /// </summary>
        private void FindChildControls(DependencyObject parent)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement childElement && childElement != null)
                {
                    // A missing scene entry is created here. The brightness, colour and
                    // colour-temperature branches assume the entry exists, which holds because
                    // each wrap panel adds its checkbox before its other controls.
                    if (childElement.Name.Contains("SceneCheckBox"))
                    {
                        var check = childElement as CheckBox;
                        var device = viewModel.Scenes.FirstOrDefault(f => f.No == check.Tag?.ToString());
                        if (device == null)
                        {
                            var model = new DeviceSceneModel
                            {
                                No = check.Tag?.ToString(),
                                IsEnabled = check.IsChecked.Value ? 1 : 0,
                            };
                            viewModel.Scenes.Add(model);
                        }
                        else
                        {
                            device.IsEnabled = check.IsChecked.Value ? 1 : 0;
                        }
                    }
                    else if (childElement.Name.Contains("SceneBrightness"))
                    {
                        var combo = childElement as ComboBox;
                        var device = viewModel.Scenes.FirstOrDefault(f => f.No == combo.Tag?.ToString());
                        device.Brightness = combo.SelectedIndex.ToString();
                    }
                    else if (childElement.Name.Contains("SceneColour"))
                    {
                        // Expects text split by ';' into parts of the form key:value. For example,
                        // "R:255;G:0;B:10" gives the values "255", "0" and "10".
                        var combo = childElement as TextBlock;
                        var device = viewModel.Scenes.FirstOrDefault(f => f.No == combo.Tag?.ToString());
                        var colorRgb = combo.Text?.Split(';');
                        device.ColourR = colorRgb[0].Split(':')[1];
                        device.ColourG = colorRgb[1].Split(':')[1];
                        device.ColourB = colorRgb[2].Split(':')[1];
                    }
                    else if (childElement.Name.Contains("SceneColorTempe"))
                    {
                        var combo = childElement as TextBlock;
                        var device = viewModel.Scenes.FirstOrDefault(f => f.No == combo.Tag?.ToString());
                        // Drops the "K", so "2700K" is stored as "2700".
                        device.ColourTemperature = combo.Text?.ToString()?.Replace("K", "");
                    }
                    if (string.IsNullOrEmpty(childElement.Name) || childElement.Name.Contains("SceneWrapPanel"))
                    {
                        FindChildControls(child);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so the flashing state and run counter are shared by every instance of this page.
        /// </summary>
        private static bool isOn = false;
        private static int flashRun;
        private void CloseDeviceDetail_Click(object sender, RoutedEventArgs e)
        {
            FindChildControls(ScenarioConfigGrid);
            // The user must confirm closing when IsUpdateModelCacheModel returns false or a scene
            // cell was pressed. Declining leaves the page open.
            if (!CommonMethod.IsUpdateModelCacheModel(viewModel, viewModel.Groups.ToList(), viewModel.Scenes))
            {
                if (!CustomMessageBox.Show(LangHelper.Lang("lang2024111201")))
                {
                    return;
                }
            }
            else if (isMouseDownScene)
            {
                if (!CustomMessageBox.Show(LangHelper.Lang("lang2024111201")))
                {
                    return;
                }
            }
            // The page is hidden rather than removed. Flashing is stopped, and if it was running
            // the device is switched off and the button text restored.
            this.Visibility = Visibility.Hidden;
            isOn = false;
            SendMessage.IsFlashing = false;
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "0", DeviceStaticType.Control);
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
            }

        }
        private void SwitchControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The direction is read from the button text, and the text flips right after sending
            // without waiting for a reply. A later SetDeviceStatus call can set it again.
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
            // IsFlashing is set before the branch, and the stop branch clears it again.
            SendMessage.IsFlashing = true;
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                SendMessage.IsFlashing = false;
                isOn = false;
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
                // Each cycle sends on, waits 3 s, sends off and waits 3 s, for a 6 s period.
                // Stopping takes effect at the next check, so no command is sent after stop, but
                // the loop may sleep up to 3 s more before it ends.
                Task.Run(() =>
                {
                    while (isOn && run == flashRun)
                    {
                        if (isOn && run == flashRun)
                        {
                            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "1", DeviceStaticType.Control);
                        }
                        System.Threading.Thread.Sleep(3 * 1000);
                        if (isOn && run == flashRun)
                        {
                            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", "0", DeviceStaticType.Control);
                        }
                        System.Threading.Thread.Sleep(3 * 1000);
                    }
                });
            }

        }
        private void BrightnessControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is the percentage because of the 0–100 map built in
            // LoadDeviceDetailUi.
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "bt", string.Format("{0}", BrightnessControlComb.SelectedIndex), DeviceStaticType.Control);
        }
        private void AdjustControlUp_Click(object sender, RoutedEventArgs e)
        {
            // Up sends rc with "0", and AdjustControlDown_Click sends rc with "1".
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "rc", "0", DeviceStaticType.Control);
        }
        private void AdjustControlDown_Click(object sender, RoutedEventArgs e)
        {
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "rc", "1", DeviceStaticType.Control);
        }
        /// <summary>
        /// Syncs the grid, puts the page's scenes on the cached device, updates the cache from the
        /// view model and sends the scene configuration. The cached device must exist, because
        /// model is used without a null check.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            FindChildControls(ScenarioConfigGrid);
            var model = CommonCacheMethod.DeviceInfo(viewModel.Channel, viewModel.DeviceAddress);
            model.Scenes = viewModel.Scenes;
            CommonMethod.ViewModelUpdateCacheModel(viewModel);
            sendSceneManage.DeviceSceneConfig(model);
        }

    }
}
