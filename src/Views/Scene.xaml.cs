/*
 * Runs the scene page: the user picks one of the scenes on the current channel, ticks single units
 * and groups in two trees, edits brightness and colour per entry, and sends the result to the
 * gateway. Two lists hold the state. currentSceneList shows the selected scene, while
 * GlobalDataModel.AllSceneList keeps entries for every scene and channel, keyed by channel, scene,
 * type and id; switching scene or sending folds the visible list back into the global one. Reads
 * and writes take one of two paths, chosen by comparing GlobalDataModel.Version with version:
 * packed 10-byte records with KNX numbers and fade times, or one frame per entry plus a device
 * sequence. Replies come back through ReceiveSceneManage's static delegates, which the constructor
 * points at this page.
 */
using DaliGatewayConfiguration.Business.SceneManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.Model.EtsData;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views.Selector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// Scene.xaml 的交互逻辑
    /// </summary>
    public partial class Scene : Page
    {
        /// <summary>
        /// Created in the constructor. Every outgoing request from this page goes through it.
        /// </summary>
        private readonly ISendSceneManage sendSceneManage;

        /// <summary>
        /// 最低版本号
        /// </summary>
        private const int version = 200;

        /// <summary>
        /// 场景编号
        /// </summary>
        private string sceneId;

        /// <summary>
        /// Knx场景编号
        /// </summary>
        private string knxSceneId;

        /// <summary>
        /// 场景设置列表字段
        /// </summary>
        public ObservableCollection<SceneManageViewModel> currentSceneList = new ObservableCollection<SceneManageViewModel>();

        /// <summary>
        /// 设置界面分组树列表字段
        /// </summary>
        public ObservableCollection<SceneTreeNodeModel> groupTrees = new ObservableCollection<SceneTreeNodeModel>();

        /// <summary>
        /// 设置界面单灯树列表字段
        /// </summary>
        public ObservableCollection<SceneTreeNodeModel> ecgTrees = new ObservableCollection<SceneTreeNodeModel>();

        /// <summary>
        /// 无效
        /// </summary>
        private string nothing = "N/A";
        /// <summary>
        /// 单灯
        /// </summary>
        private string ecgName = "ECG";
        /// <summary>
        /// 单灯Type
        /// </summary>
        private string ecgType = "0";
        /// <summary>
        /// 分组
        /// </summary>
        private string groupName = "Group";

        /// <summary>
        /// 分组Type
        /// </summary>
        private string groupType = "1";

        /// <summary>
        /// 未分配Knx场景编号
        /// </summary>
        private int noAssignment = 70;

        /// <summary>
        /// 每次下发场景数量，MCU的场景设置数量为16
        /// </summary>
        private int maxValueNumber = 16;

        /// <summary>
        /// 构造方法
        /// </summary>
        public Scene()
        {
            // InitializeComponent runs first so that the named combos exist before their item
            // sources and selections are set below.
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            //实例接口
            sendSceneManage = new SendSceneManage();
            //接收回调方法指定
            ReceiveSceneManage.delegateGlobalScene = ReceiveGlobalScene;
            // Both delegates are static fields, so assigning them here makes this page receive
            // every global-scene and sequence reply, replacing any earlier handler.
            ReceiveSceneManage.globalSceneKnxSeq = GlobalSceneKnxSeq;
            currentSceneList = new ObservableCollection<SceneManageViewModel>();
            // The scene combo maps labels to 0-based scene ids. sceneId is the selected index as
            // text, so "3rd" becomes "2".
            Dictionary<string, int> sceneKeys = new Dictionary<string, int>()
            {
                { "1st",0},{ "2nd",1},{ "3rd",2},{ "4th",3},{"5th",4},{"6th",5},{"7th",6},{"8th",7},
                { "9th",8},{"10th",9},{"11th",10},{"12th",11},{"13th",12},{"14th",13},{"15th",14},{"16th",15}
            };
            SceneComb.ItemsSource = sceneKeys;

            SceneComb.SelectedIndex = 0;
            Dictionary<string, int> knxSceneKeys = new Dictionary<string, int>();
            // The KNX combo starts with the noAssignment entry, then one entry per KNX number from
            // 0 to EcgNumber-1, labelled from "No.1". SelectedValue carries the number, so index 0
            // selects noAssignment.
            knxSceneKeys.Add("No assignm", noAssignment);
            for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
            {
                knxSceneKeys.Add(("No." + (i + 1)), i);
            }
            KnxSceneComb.ItemsSource = knxSceneKeys;

            KnxSceneComb.SelectedIndex = 0;

            Dictionary<string, int> fadeOptions = new Dictionary<string, int>();
            // The fade options map the text "0" to "255" to the same numbers, so SelectedIndex
            // equals SelectedValue. GradientTimeComb_SelectionChanged and the import rely on this.
            for (int i = 0; i <= 255; i++)
            {
                fadeOptions.Add(i.ToString(), i);
            }
            GradientTimeComb.ItemsSource = fadeOptions;
            GradientTimeComb.SelectedIndex = 0;
            // The starting state is scene "0" with the no-assignment KNX number. AddSceneCacheList
            // uses these for entries the user creates before changing either combo.
            sceneId = SceneComb.SelectedIndex.ToString();
            knxSceneId = KnxSceneComb.SelectedValue?.ToString();
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The trees are rebuilt on every load, so they follow the current channel and the
            // cached ETS data.
            TreeView();
        }

        /// <summary>
        /// 列表节点展示
        /// </summary>
        private void TreeView()
        {
            // Both trees are rebuilt from scratch on each call, so all earlier node state, ticks
            // included, is lost. The ticks are then restored from the visible list through
            // CheckedTreeItem.
            groupTrees = new ObservableCollection<SceneTreeNodeModel>();
            // Root nodes get NodeNo "-1", which both checkbox handlers return on, so only child
            // nodes create or remove entries.
            var rootNode = new SceneTreeNodeModel(null, "", groupName, "-1", UniqueTypeEnum.Unknown, "0", "", "");
            for (int j = 0; j < DcaConfiguration.GroupNumber; j++)
            {
                // Every group slot gets a node whether or not ETS data exists. Without data it
                // gets the fixed device type shown and the plain name, e.g. "Group3" for j=2.
                var etsModule = CommonCacheMethod.EtsDataGroupInfo(GlobalDataViewModel.Instance.ChannelValue, j.ToString());
                if (etsModule == null)
                {
                    var node = new SceneTreeNodeModel(rootNode, groupType, groupName.ToString() + (j + 1), string.Format("{0}", j), (UniqueTypeEnum)204, rootNode.IsChecked.GetValueOrDefault(), "0", "", "");
                    rootNode.ChildNode.Add(node);
                    continue;
                }
                var typeName = etsModule.ModuleInstance.UniqueType;
                var childName = string.Format("{0}{1}", groupName, j + 1);
                // A description is appended after '-', e.g. "Group3-Hall". AddSceneCacheList later
                // reads it back by splitting the node name on '-'.
                if (!string.IsNullOrEmpty(etsModule.ModuleInstance?.Description))
                {
                    childName = childName + "-" + etsModule.ModuleInstance?.Description;
                }
                //当前分组里面存在设备Info数据
                var child = new SceneTreeNodeModel(rootNode, groupType, childName, string.Format("{0}", j), typeName, rootNode.IsChecked.GetValueOrDefault(), "0", "", "");
                rootNode.ChildNode.Add(child);
            }
            groupTrees.Add(rootNode);
            GroupsTreeView.ItemsSource = groupTrees;

            //单灯
            ecgTrees = new ObservableCollection<SceneTreeNodeModel>();
            var ecgRootNode = new SceneTreeNodeModel(null, ecgType, ecgName, "-1", UniqueTypeEnum.Unknown, "0", "", "");
            // Same pattern for single units: EcgNumber slots numbered from 0, with names starting
            // at "ECG1".
            for (int j = 0; j < DcaConfiguration.EcgNumber; j++)
            {
                var etsModule = CommonCacheMethod.EtsDataEcgInfo(GlobalDataViewModel.Instance.ChannelValue, j.ToString());
                if (etsModule == null)
                {
                    var node = new SceneTreeNodeModel(ecgRootNode, ecgType, ecgName.ToString() + (j + 1), string.Format("{0}", j), (UniqueTypeEnum)204, ecgRootNode.IsChecked.GetValueOrDefault(), "0", "", "");
                    ecgRootNode.ChildNode.Add(node);
                    continue;
                }
                var typeName = etsModule.ModuleInstance.UniqueType;
                var childName = string.Format("{0}{1}", ecgName, j + 1);
                if (!string.IsNullOrEmpty(etsModule.ModuleInstance?.Description))
                {
                    childName = childName + "-" + etsModule.ModuleInstance?.Description;
                }
                //当前单灯存在设备Info数据
                var child = new SceneTreeNodeModel(ecgRootNode, ecgType, childName, string.Format("{0}", j), typeName, ecgRootNode.IsChecked.GetValueOrDefault(), "0", "", "");
                ecgRootNode.ChildNode.Add(child);
            }
            ecgTrees.Add(ecgRootNode);
            EcgTreeView.ItemsSource = ecgTrees;

            #region 左侧设备列表

            // The visible list is reloaded from the global list for the selected scene and
            // channel. Both lists hold the same objects, so edits in the grid also change the
            // AllSceneList entries.
            var sceneDeviceList = GlobalDataModel.AllSceneList.Where(w => w.SceneId == sceneId && w.Channel == GlobalDataViewModel.Instance.ChannelValue);
            currentSceneList.Clear();
            foreach (var item in sceneDeviceList)
            {
                currentSceneList.Add(item);
            }
            SceneListDataGrid.ItemsSource = currentSceneList;

            // For each entry, the device type is refreshed from ETS data, the colour fields are
            // made to fit that type, and the matching tree node is ticked with the entry's values.
            // Through the binding, the tick runs CheckBox_Checked, which writes the node back into
            // the entry and the global list.
            foreach (var item in currentSceneList)
            {
                EtsModule etsModule;
                if (item.Type == ecgType)
                {
                    etsModule = CommonCacheMethod.EtsDataEcgInfo(item.Id);
                }
                else
                {
                    etsModule = CommonCacheMethod.EtsDataGroupInfo(item.Id);         
                }

                if (etsModule != null)
                {
                    item.DeviceType = etsModule.ModuleInstance.UniqueType;
                    item.Description = etsModule?.ModuleInstance?.Description;
                }
                else
                {
                    item.DeviceType = UniqueTypeEnum.Unknown;
                    item.Description = "";
                }        
                DeviceTypeChangeValue(item);
                CheckedTreeItem(item.Id, item.Type, "1", item.Brightness, item.ColourTemperature, item.Colour);
            }

            // Every cached entry, for all scenes and channels, is brought in line with its type as
            // well, so entries loaded from a file or the device get type defaults.
            foreach (var newItem in GlobalDataModel.AllSceneList)
            {
                DeviceTypeChangeValue(newItem);
            }

            #endregion

        }

        /// <summary>
        /// Makes the colour fields fit the device type. The field the type doesn't use becomes
        /// "N/A", and an empty or "N/A" value in the used field becomes a zero default; an RGB
        /// entry with no colour gets "R:0;G:0;B:0". CW keeps a set temperature and falls back to
        /// DcaConfiguration.MinColourTemperatureValue only on "N/A". Other types clear both fields.
        /// </summary>
        private void DeviceTypeChangeValue(SceneManageViewModel item)
        {

            if (item.DeviceType == UniqueTypeEnum.RGB)
            {
                item.ColourTemperature = nothing;
                item.Colour = item.Colour == nothing || String.IsNullOrEmpty(item.Colour) ? "R:0;G:0;B:0" : item.Colour;
                return;
            }

            if (item.DeviceType == UniqueTypeEnum.RGBW)
            {
                item.ColourTemperature = nothing;
                item.Colour = item.Colour == nothing || String.IsNullOrEmpty(item.Colour) ? "R:0;G:0;B:0;W:0" : item.Colour;
                return;
            }
            if (item.DeviceType == UniqueTypeEnum.XY)
            {
                item.ColourTemperature = nothing;
                item.Colour = item.Colour == nothing || String.IsNullOrEmpty(item.Colour) ? "X:0;Y:0" : item.Colour;
                return;
            }

            if (item.DeviceType == UniqueTypeEnum.CW)
            {
                item.ColourTemperature = item.ColourTemperature == nothing ? DcaConfiguration.MinColourTemperatureValue.ToString() : item.ColourTemperature;
                item.Colour = nothing;
                return;
            }

            item.ColourTemperature = nothing;
            item.Colour = nothing;
            return;
        }

        /// <summary>
        /// 勾选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Both trees share this handler. The node's TreeType tells a single unit from a group,
            // and NodeNo is the 0-based number.
            var chk = (CheckBox)sender;
            var model = chk.DataContext as SceneTreeNodeModel;
            if (model.NodeNo == "-1")
            {
                return;
            }

            AddSceneCacheList(model);

        }

        private void AddSceneCacheList(SceneTreeNodeModel model)
        {
            // An entry with this type and number in the selected scene and channel is updated in
            // place. Otherwise a new one is created with the page's current scene, KNX number,
            // fade time, description and channel, and starts with all keep flags off.
            var selectedScene = SelectCurrentModel(model.TreeType, model.NodeNo);
            if (selectedScene == null)
            {
                selectedScene = new SceneManageViewModel();
                selectedScene.KeepColour = false;
                selectedScene.KeepBrightness = false;
                selectedScene.KeepColourTemperature = false;
                selectedScene.GradientTime = GradientTimeComb.SelectedIndex.ToString();
                selectedScene.SceneId = sceneId;
                selectedScene.KnxSceneId = knxSceneId;
                selectedScene.Colour = nothing;
                selectedScene.ColourTemperature = nothing;
                selectedScene.Channel = GlobalDataViewModel.Instance.ChannelValue;
                selectedScene.SceneDescription = SceneDisplay.Text;
                currentSceneList.Add(selectedScene);
            }
            selectedScene.Id = model.NodeNo;
            // NoName is rebuilt from the 0-based NodeNo: single-unit node "4" gives "ECG5".
            // int.Parse throws on a non-numeric NodeNo.
            selectedScene.NoName = model.TreeType == ecgType ? $"{ecgName}{int.Parse(model.NodeNo) + 1}" : $"{groupName}{int.Parse(model.NodeNo) + 1}";
            selectedScene.Type = model.TreeType;
            selectedScene.DeviceType = model.DeviceType;
            selectedScene.Brightness = string.IsNullOrEmpty(model.Brightness) ? "0" : model.Brightness;

            // For RGB and RGBW, brightness is not taken from the node. It is set to the third
            // value returned by CommonMethod.RgbToHsv for the node's colour, and the brightness
            // cell becomes read-only.
            if (model.DeviceType == UniqueTypeEnum.RGBW || model.DeviceType == UniqueTypeEnum.RGB)
            {
                var colour = CommonMethod.ColourRGBW(model.Colour);
                var hsv = CommonMethod.RgbToHsv(colour.ColorR, colour.ColorG, colour.ColorB,colour.ColorW);
                selectedScene.Brightness = hsv.Item3.ToString();
                selectedScene.IsReadOnlyBrightness = true;
            }

            selectedScene.Description = model.NodeName.Split('-').Length > 1 ? model.NodeName.Split('-')[1] : "";
            // The colour fields are then set by device type. For any other type, an existing entry
            // keeps what it had, and a new one keeps "N/A" in both fields.
            if (model.DeviceType == UniqueTypeEnum.CW)
            {
                selectedScene.ColourTemperature = string.IsNullOrEmpty(model.ColourTemperature) ? DcaConfiguration.MinColourTemperatureValue.ToString() : model.ColourTemperature;
                selectedScene.Colour = nothing;
            }
            else if (model.DeviceType == UniqueTypeEnum.RGB)
            {
                selectedScene.ColourTemperature = nothing;
                selectedScene.Colour = string.IsNullOrEmpty(model.Colour) ? "R:0;G:0;B:0" : model.Colour;
            }
            else if (model.DeviceType == UniqueTypeEnum.RGBW)
            {
                selectedScene.ColourTemperature = nothing;
                selectedScene.Colour = string.IsNullOrEmpty(model.Colour) ? "R:0;G:0;B:0;W:0" : model.Colour;
            }
            else if (model.DeviceType == UniqueTypeEnum.XY)
            {
                selectedScene.ColourTemperature = nothing;
                selectedScene.Colour = string.IsNullOrEmpty(model.Colour) ? "X:0;Y:0" : model.Colour;
            }
            // The entry also goes into the global list, replacing any entry there with the same
            // channel, scene, type and id.
            AllSceneAddOrUpdate(selectedScene);
        }

        /// <summary>
        /// Searches only the visible list, and also filters on the current channel and scene, so an
        /// entry with another SceneId is not found.
        /// </summary>
        private SceneManageViewModel SelectCurrentModel(string type, string id)
        {
            return this.currentSceneList.FirstOrDefault(w => w.Channel == GlobalDataViewModel.Instance.ChannelValue && w.SceneId == sceneId && w.Type == type && w.Id == id);
        }

        private void AllSceneAddOrUpdate(SceneManageViewModel model)
        {
            // The match is on channel, scene, type and id, so an entry with the same number on
            // another channel stays.
            GlobalDataModel.AllSceneList.RemoveAll(r => r.Channel == model.Channel && r.SceneId == model.SceneId && r.Type == model.Type && r.Id == model.Id);
            GlobalDataModel.AllSceneList.Add(model);
        }

        /// <summary>
        /// 取消勾选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var chk = (CheckBox)sender;
            var model = chk.DataContext as SceneTreeNodeModel;
            if (model.NodeNo == "-1")
            {
                return;
            }
            // When no entry matches, Remove receives null and removes nothing from either list.
            // Otherwise the same object is removed from both lists.
            var selectedScene = SelectCurrentModel(model.TreeType, model.NodeNo);
            currentSceneList.Remove(selectedScene);
            GlobalDataModel.AllSceneList.Remove(selectedScene);
        }

        /// <summary>
        /// 通道发生变更
        /// </summary>
        public void SelectionChanged()
        {
            // Runs when the channel changes. It only rebuilds the trees; TreeView refills the
            // visible list for the new channel itself.
            TreeView();
        }

        /// <summary>
        /// 选择场景
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Saves the outgoing scene before switching. The global entries with the old scene id
            // on this channel are replaced by the visible list.
            GlobalDataModel.AllSceneList.RemoveAll(r => r.SceneId == sceneId && r.Channel == GlobalDataViewModel.Instance.ChannelValue);
            foreach (var item in currentSceneList)
            {
                item.SceneDescription = SceneDisplay.Text;
                GlobalDataModel.AllSceneList.Add(item);
            }
            SceneDisplay.Text = "";
            currentSceneList.Clear();
            // sceneId changes only after the outgoing entries have been saved, so the RemoveAll
            // above still uses the old id.
            sceneId = SceneComb.SelectedIndex.ToString();
            var allScene = GlobalDataModel.AllSceneList.Where(w => w.SceneId == sceneId && w.Channel == GlobalDataViewModel.Instance.ChannelValue);
            // The combos are reset first, then each entry of the new scene sets them, so the last
            // entry's KNX number, fade time and description win. With no entries they stay at
            // no-assignment, 0 and empty text.
            KnxSceneComb.SelectedIndex = 0;
            GradientTimeComb.SelectedIndex = 0;

            foreach (var item in allScene)
            {
                // Setting the KNX combo raises its handler, which later writes that KNX number
                // into every visible entry.
                KnxSceneComb.SelectedValue = item.KnxSceneId;
                GradientTimeComb.SelectedValue = item.GradientTime;
                SceneDisplay.Text = item.SceneDescription;
                currentSceneList.Add(item);
            }
            // TreeView clears the visible list and refills it with the same filter, then ticks the
            // matching nodes.
            TreeView();
        }

        /// <summary>
        /// Knx场景编号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KnxSceneComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while the combo has no value, for example during setup.
            if (KnxSceneComb.SelectedValue == null)
            {
                return;
            }
            var dispatcher = sender as ComboBox;
            // The update is queued at Background priority, so it runs after work still pending
            // from the same handler, such as list refills. It writes the combo's value as it is
            // when it runs, not the value at the time of the event.
            dispatcher.Dispatcher.BeginInvoke(new Action(() =>
            {
                knxSceneId = KnxSceneComb.SelectedValue?.ToString();
                foreach (var item in currentSceneList)
                {
                    item.KnxSceneId = KnxSceneComb.SelectedValue.ToString();
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 树更新
        /// </summary>
        /// <param name="nub"></param>
        /// <param name="type"></param>
        /// <param name="enb"></param>
        /// <param name="bt"></param>
        /// <param name="ct"></param>
        /// <param name="colour"></param>
        private void CheckedTreeItem(string nub, string type, string enb, string bt, string ct, string colour)
        {
            // Finds the tree node for a number and type and copies the values into it. groupType
            // selects the group tree and any other type the single-unit tree. It returns without
            // changes when the trees are empty or no node has that number.
            SceneTreeNodeModel childNode = new SceneTreeNodeModel();

            if (type == groupType)
            {
                //分组
                //找到分组的根节点
                if (groupTrees.Count == 0)
                {
                    return;
                }
                childNode = groupTrees[0]?.ChildNode?.FirstOrDefault(f => f.NodeNo == nub);
            }
            else
            {
                //单灯
                if (ecgTrees.Count == 0)
                {
                    return;
                }
                childNode = ecgTrees[0]?.ChildNode?.FirstOrDefault(f => f.NodeNo == nub);
            }

            if (childNode == null)
            {
                return;
            }

            childNode.Brightness = string.IsNullOrEmpty(bt) ? "0" : bt;
            // The branch follows the node's device type from the tree build, not anything the
            // caller passes.
            if (childNode.DeviceType == UniqueTypeEnum.RGB)
            {
                childNode.ColourTemperature = nothing;
                // A colour other than "N/A" goes through CommonMethod.ColourParameterView for
                // display. "N/A" becomes the zero default for the node's type.
                childNode.Colour = colour == nothing ? "R:0;G:0;B:0" : CommonMethod.ColourParameterView(colour);
            }
            else if (childNode.DeviceType == UniqueTypeEnum.RGBW)
            {
                childNode.ColourTemperature = nothing;
                childNode.Colour = colour == nothing ? "R:0;G:0;B:0;W:0" : CommonMethod.ColourParameterView(colour);
            }
            else if (childNode.DeviceType == UniqueTypeEnum.XY)
            {
                childNode.ColourTemperature = nothing;
                childNode.Colour = colour == nothing ? "X:0;Y:0" : CommonMethod.ColourParameterView(colour);
            }
            else if (childNode.DeviceType == UniqueTypeEnum.CW)
            {
                childNode.ColourTemperature = ct == nothing ? DcaConfiguration.MinColourTemperatureValue.ToString() : ct;
                childNode.Colour = nothing;
            }
            else
            {
                childNode.ColourTemperature = nothing;
                childNode.Colour = nothing;
            }
            // Set last: IsChecked fires CheckBox_Checked through the binding, which adds or
            // updates the list entry from the node's brightness and colour.
            childNode.IsChecked = enb == "1" ? true : false;
            return;
        }
        #region 从MCU读取场景设置信息

        /// <summary>
        /// 从Mcu导入场景信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadSceneConfig_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the trees, then empties the visible list, unticks the root nodes and
            // removes this scene's cached entries on the channel, so the device's replies fill the
            // page again.
            TreeView();
            currentSceneList.Clear();
            foreach (var item in groupTrees)
            {
                item.IsChecked = false;
            }
            foreach (var item in ecgTrees)
            {
                item.IsChecked = false;
            }
            GlobalDataModel.AllSceneList.RemoveAll(w => w.Channel == GlobalDataViewModel.Instance.ChannelValue && w.SceneId == sceneId);
            LogUtil.Info($"MCU Version:{GlobalDataModel.Version}");
            // Newer exchange: KNX numbers and fade times are requested before the packed scene
            // values, because ReceiveSceneManage forwards a packed record only when its scene
            // already has a KNX number.
            if (GlobalDataModel.Version > version)
            {
                GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                sendSceneManage.AskKnxSceneNos(GlobalDataViewModel.Instance.ChannelValue);
                sendSceneManage.AskSceneFadeTime(GlobalDataViewModel.Instance.ChannelValue);
                sendSceneManage.AskSceneConfigValue(GlobalDataViewModel.Instance.ChannelValue, sceneId);
                return;
            }
            // Older exchange: the scene's entries are requested first, then its device sequence,
            // which GlobalSceneKnxSeq uses to reorder the list once it arrives.
            sendSceneManage.AskSceneConfig(GlobalDataViewModel.Instance.ChannelValue, sceneId);
            sendSceneManage.AskGlobalSceneKnxSeq(GlobalDataViewModel.Instance.ChannelValue, sceneId);
        }

        /// <summary>
        /// Turns one reported scene entry into a list entry. It runs from the receive path, so
        /// changes to the lists and controls are marshalled onto the UI thread with
        /// Dispatcher.Invoke.
        /// </summary>
        private void ReceiveGlobalScene(string scsno, string ksno, string chal, string nub, string type, string enb,
            string bt, string ct, string colour, string ft, string kb, string kct, string kc, string pst)
        {
            if (enb == "0")
            {
                return;
            }
            //返回的值要映射对应的上方树形对象
            string typeName = "";
            if (type == ecgType)
            {
                typeName = ecgName;
            }
            else
            {
                typeName = groupName;
            }

            // First guesses the device type from the values present: brightness gives LED, a
            // temperature gives CW, and a colour string is classed by its '|' field count.
            // "|255|0|0" splits into 4 parts and gives RGB; "|0.3|0.3" splits into 3 and gives XY.
            UniqueTypeEnum deviceType = UniqueTypeEnum.Unknown;
            if (!string.IsNullOrEmpty(bt) && bt != nothing)
            {
                deviceType = UniqueTypeEnum.LED;
            }
            if (!string.IsNullOrEmpty(ct) && ct != nothing)
            {
                deviceType = UniqueTypeEnum.CW;
            }
            if (!string.IsNullOrEmpty(colour) && colour != nothing)
            {
                var colourR = colour.Split('|').Length;
                if (colourR > 3)
                {
                    deviceType = UniqueTypeEnum.RGB;
                }
                else if (colourR > 4)
                {
                    deviceType = UniqueTypeEnum.RGBW;
                }
                else
                {
                    deviceType = UniqueTypeEnum.XY;
                }
            }

            // Id is the 0-based number as reported, and NoName adds one: single unit "2" gives
            // "ECG3". int.Parse throws on a non-numeric nub.
            SceneManageViewModel sceneDevice = new SceneManageViewModel
            {
                Id = nub,
                Channel = GlobalDataViewModel.Instance.ChannelValue,
                NoName = string.Format("{0}{1}", typeName, int.Parse(nub) + 1),
                Type = type,
                DeviceType = deviceType,
                Brightness = string.IsNullOrEmpty(bt) ? "0" : bt,
                KeepBrightness = kb == "1" ? true : false,
                KeepColourTemperature = kct == "1" ? true : false,
                KeepColour = kc == "1" ? true : false,
                SceneId = scsno,
                KnxSceneId = ksno,
                GradientTime = ft,//渐变Tc
            };
            // The ETS data then overrides DeviceType on the entry. The guessed deviceType still
            // decides which colour fields are filled below.
            EtsModule etsModule;
            if (type == ecgType)
            {
                etsModule = CommonCacheMethod.EtsDataEcgInfo(nub);
            }
            else
            {
                etsModule = CommonCacheMethod.EtsDataGroupInfo(nub);
            }

            if (etsModule != null)
            {
                sceneDevice.DeviceType = etsModule.ModuleInstance.UniqueType;
                sceneDevice.Description = etsModule?.ModuleInstance?.Description;
            }
            else
            {
                sceneDevice.DeviceType = UniqueTypeEnum.Unknown;
                sceneDevice.Description = "";
            }

            // Both colour fields start as "N/A", and only the branch for the guessed type fills
            // one of them.
            sceneDevice.Colour = nothing;
            sceneDevice.ColourTemperature = nothing;
            if (deviceType == UniqueTypeEnum.CW)
            {
                sceneDevice.ColourTemperature = string.IsNullOrEmpty(ct) ? DcaConfiguration.MinColourTemperatureValue.ToString() : ct;
                sceneDevice.Colour = nothing;
            }
            else if (deviceType == UniqueTypeEnum.RGB)
            {
                sceneDevice.ColourTemperature = nothing;
                sceneDevice.Colour = string.IsNullOrEmpty(colour) ? "R:0;G:0;B:0" : CommonMethod.ColourParameterView(colour);
            }
            else if (deviceType == UniqueTypeEnum.RGBW)
            {
                sceneDevice.ColourTemperature = nothing;
                sceneDevice.Colour = string.IsNullOrEmpty(colour) ? "R:0;G:0;B:0;W:0" : CommonMethod.ColourParameterView(colour);
            }
            else if (deviceType == UniqueTypeEnum.XY)
            {
                sceneDevice.ColourTemperature = nothing;
                sceneDevice.Colour = string.IsNullOrEmpty(colour) ? "X:0;Y:0" : CommonMethod.ColourParameterView(colour);
            }

            //判断是否存在显示列表
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The entry takes the page's description. A visible match is updated field by
                // field so the grid row keeps its object; otherwise the new entry is appended. The
                // combos are set to the reported KNX number and fade time.
                sceneDevice.SceneDescription = this.SceneDisplay.Text;
                var selectScene = SelectCurrentModel(type, sceneDevice.Id);
                KnxSceneComb.SelectedValue = ksno;
                GradientTimeComb.SelectedValue = ft;
                if (selectScene != null)
                {
                    selectScene.NoName = sceneDevice.NoName;
                    selectScene.DeviceType = sceneDevice.DeviceType;
                    selectScene.Description = sceneDevice.Description;
                    selectScene.Brightness = sceneDevice.Brightness;
                    selectScene.ColourTemperature = sceneDevice.ColourTemperature;
                    selectScene.Colour = sceneDevice.Colour;
                    selectScene.KeepBrightness = sceneDevice.KeepBrightness;
                    selectScene.KeepColour = sceneDevice.KeepColour;
                    selectScene.KeepColourTemperature = sceneDevice.KeepColourTemperature;
                }
                else
                {
                    currentSceneList.Add(sceneDevice);
                }
                // The global list receives sceneDevice itself, replacing any entry with the same
                // channel, scene, type and id.
                AllSceneAddOrUpdate(sceneDevice);
            }));

            // The tree nodes are bound to the UI, so they are changed on the UI thread.
            Application.Current.Dispatcher.Invoke(() => CheckedTreeItem(nub, type, enb, bt, ct, colour));

        }


        /// <summary>
        /// 接收到MCU的场景下标信息
        /// </summary>
        /// <param name="chal"></param>
        /// <param name="scsno"></param>
        /// <param name="devno"></param>
        private void GlobalSceneKnxSeq(string chal, string scsno, string devno)
        {
            // Reorders the visible list to follow the device sequence reported for the selected
            // scene. Sequences for other scenes are ignored.
            if (sceneId != scsno)
            {
                return;
            }
            // Fewer than two parts means no device number follows the leading separator, so the
            // list is left as it is.
            if (devno.ArraySplit().Count() < 2)
            {
                return;
            }
            var devNos = devno.ArraySplit().ToList();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var newlist = new List<SceneManageViewModel>();
                foreach (var sno in devNos) 
                {
                    if (!string.IsNullOrEmpty(sno))
                    {
                        // Device numbers are 1-based and combined, and anything above EcgNumber is
                        // a group. With E as EcgNumber, 5 gives single unit "4" and E+3 gives
                        // group "2".
                        int tempDnNo = int.Parse(sno);
                        string type = "";
                        int dnNo = 0;
                        if (tempDnNo > DcaConfiguration.EcgNumber)
                        {
                            type = groupType;
                            dnNo = tempDnNo - DcaConfiguration.EcgNumber;
                        }
                        else
                        {
                            type = ecgType;
                            dnNo = tempDnNo;
                        }
                        // Only numbers that already have a visible entry are kept, in sequence
                        // order. Visible entries the sequence doesn't name drop out of the list.
                        var scene = SelectCurrentModel(type, (dnNo - 1).ToString());
                        if (scene != null)
                        {
                            newlist.Add(scene);
                        }
                    }
                }

                currentSceneList.Clear();
                foreach (var sno in newlist)
                {
                    currentSceneList.Add(sno);
                    GradientTimeComb.SelectedValue = sno.GradientTime;
                    SceneComb.SelectedValue = sno.SceneId;
                    KnxSceneComb.SelectedValue = sno.KnxSceneId;
                }


                // The global entries for this scene are replaced by the reordered list with the
                // KNX combo's current value, so later sends use the device's order.
                GlobalDataModel.AllSceneList.RemoveAll(r => r.SceneId == sceneId);

                foreach (var item in currentSceneList)
                {
                    item.KnxSceneId = KnxSceneComb?.SelectedValue?.ToString();
                    GlobalDataModel.AllSceneList.Add(item);
                }

                // TreeView reloads the visible list from the global list in the new order and
                // ticks the nodes again.
                TreeView();
            }));
        }

        #endregion

        #region 下发场景信息

        /// <summary>
        /// 场景控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneControl_Click(object sender, RoutedEventArgs e)
        {
            // Sends one SceneControl frame per visible entry, in list order, each built by
            // CreateSceneManageModel.
            foreach (var item in currentSceneList)
            {
                var scene = CreateSceneManageModel(item);
                sendSceneManage.SceneControl(scene);
            }
        }

        /// <summary>
        /// 创建下发模型
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        private SceneManageModel CreateSceneManageModel(SceneManageViewModel scene)
        {
            // Builds the outgoing model from an entry. IsEnable is set to 1, and the channel is
            // the page's current one rather than the entry's.
            SceneManageModel model = new SceneManageModel();
            // Any exception, such as a colour with fewer segments than its type needs, is logged,
            // and the partly filled model is still returned and sent.
            try
            {
                model.Scsno = scene.SceneId;
                model.Ksno = scene.KnxSceneId;
                model.Channel = GlobalDataViewModel.Instance.ChannelValue;
                model.GradientTime = scene.GradientTime;
                model.Number = scene.Id;
                model.IsEnable = 1;
                model.Type = scene.Type;
                model.KeepBrightness = scene.KeepBrightness == true ? 1 : 0;
                model.KeepColourTemperature = scene.KeepColourTemperature == true ? 1 : 0;
                model.KeepColour = scene.KeepColour == true ? 1 : 0;
                // An empty brightness is sent as 0. A trailing '%' is removed.
                model.Brightness = string.IsNullOrEmpty(scene.Brightness) ? "0" : scene.Brightness.Split('%')[0];
                if (scene.DeviceType == UniqueTypeEnum.CW)
                {
                    // Temperature text such as "2700K" is cut at 'K' to give "2700".
                    model.ColourTemperature = (string.IsNullOrEmpty(scene.ColourTemperature)) ? "" : scene.ColourTemperature.Split('K')[0];
                }
                else if (scene.DeviceType == UniqueTypeEnum.RGB && !string.IsNullOrEmpty(scene.Colour))
                {
                    model.Colour = scene.Colour;
                    // Each colour segment from DataFrameSplit is read after its ':', so the text
                    // keeps the "R:..;G:..;B:.." layout that the defaults use.
                    model.ColourR = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[0].Split(':')[1];
                    model.ColourG = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[1].Split(':')[1];
                    model.ColourB = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[2].Split(':')[1];
                }
                else if (scene.DeviceType == UniqueTypeEnum.RGBW && !string.IsNullOrEmpty(scene.Colour))
                {
                    model.Colour = scene.Colour;
                    model.ColourR = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[0].Split(':')[1];
                    model.ColourG = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[1].Split(':')[1];
                    model.ColourB = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[2].Split(':')[1];
                    model.ColourW = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[3].Split(':')[1];
                }
                else if (scene.DeviceType == UniqueTypeEnum.XY && !string.IsNullOrEmpty(scene.Colour))
                {
                    model.Colour = scene.Colour;
                    model.ColourX = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[0].Split(':')[1];
                    model.ColourY = string.IsNullOrEmpty(scene.Colour) ? "" : scene.Colour.DataFrameSplit()[1].Split(':')[1];
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【创建下发场景】{ex}");
            }
            return model;
        }


        /// <summary>
        /// 设置场景协议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneConfig_Click(object sender, RoutedEventArgs e)
        {
            // Refuses to send while the KNX combo holds the no-assignment value.
            int.TryParse(KnxSceneComb?.SelectedValue.ToString(), out int temp);
            if (temp == noAssignment)
            {
                MessageBox.Show(LangHelper.Lang("lang2026090801"));
                return;
            }
            // knxSeq is the selected scene index and picks the slot in the per-scene arrays.
            int.TryParse(SceneComb?.SelectedValue.ToString(), out int knxSeq);
            // Newer exchange: the KNX numbers and fade times go out as arrays of SceneNumber slots
            // with only this scene's slot filled. string.Join writes null slots as empty fields,
            // so scene index 2 with KNX number 5 gives text starting "|||5|". The packed records
            // follow.
            if (GlobalDataModel.Version > version)
            {
                //高版本用乱序来下发
                string[] array = new string[DcaConfiguration.SceneNumber];
                array[knxSeq] = KnxSceneComb?.SelectedValue?.ToString();
                sendSceneManage.SendKnxSceneNos(GlobalDataViewModel.Instance.ChannelValue, "|" + string.Join("|", array));
                string[] array1 = new string[DcaConfiguration.SceneNumber];
                array1[int.Parse(SceneComb?.SelectedValue.ToString())] = GradientTimeComb?.SelectedValue?.ToString();
                sendSceneManage.SendSceneFadeTime(GlobalDataViewModel.Instance.ChannelValue, "|" + string.Join("|", array1));
                OptimizeCommSceneConfig(currentSceneList?.ToList());
                return;
            }
            //低版本直接顺序下发
            foreach (var item in currentSceneList)
            {
                // Older exchange: every visible entry takes the KNX combo's value, then
                // CommSceneConfig sends the entries one by one followed by the device sequence.
                item.KnxSceneId = KnxSceneComb?.SelectedValue?.ToString();
            }
            CommSceneConfig(currentSceneList?.ToList(), SceneComb.SelectedValue?.ToString());
        }

        /// <summary>
        /// 优化下发逻辑
        /// </summary>
        /// <param name="scenes"></param>
        private void OptimizeCommSceneConfig(List<SceneManageViewModel> scenes)
        {
            // Works in chunks of maxValueNumber 10-byte records, one base64 frame per chunk. 35
            // entries give three frames of 16, 16 and 3 records; 0 entries give none.
            var loop = scenes.Count % maxValueNumber == 0 ? scenes.Count / maxValueNumber : scenes.Count / maxValueNumber + 1;
            var outData = new List<byte>();
            // An empty list keeps the page's scene, so the order message clears that scene.
            string scsno = sceneId;
            for (int i = 0; i < loop; i++)
            {
                var currents = scenes.Skip(i * (maxValueNumber)).Take(maxValueNumber);
                List<byte> data = new List<byte>();
                foreach (var scene in currents)
                {
                    // Callers pass entries of a single scene, so this becomes that scene's id for
                    // the order frame.
                    scsno = scene.SceneId;
                    var dt = SceneValueToByte(scene);
                    // Byte 2 of each record, the combined device number, is collected across all
                    // chunks into the order frame, in list order.
                    outData.Add(dt[2]);
                    data.AddRange(dt);
                }
                sendSceneManage.SendSceneConfigValue(Convert.ToBase64String(data.ToArray()));
            }
            // When the list is empty the order message carries the page's scene number and an
            // empty device list.
            sendSceneManage.SendSceneConfigValueOrder(GlobalDataViewModel.Instance.ChannelValue, scsno, Convert.ToBase64String(outData.ToArray()));
        }


        /// <summary>
        /// view数据转byte传输数据
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        private byte[] SceneValueToByte(SceneManageViewModel scene)
        {
            // Packs an entry into the 10-byte record that ReceiveSceneManage.SceneValueToByte
            // decodes. Byte 8 stays 0. Convert.ToByte parses text and throws on non-numeric values
            // or values outside 0 to 255.
            byte[] data = new byte[10];
            data[0] = Convert.ToByte(scene.SceneId);
            // Bit 0 is set when the page's channel is "1". The keep flags go into bits 1 to 3.
            data[1] = SetBit(data[1], 0, GlobalDataViewModel.Instance.ChannelValue == "1");
            data[1] = SetBit(data[1], 1, scene.KeepBrightness);
            data[1] = SetBit(data[1], 2, scene.KeepColourTemperature);
            data[1] = SetBit(data[1], 3, scene.KeepColour);
            data[2] = Convert.ToByte(scene.Id);
            // Byte 2 is the 1-based combined number: a single unit is id+1, a group is
            // id+EcgNumber+1. With E as EcgNumber, group "0" gives E+1. A result above 255 throws.
            if (scene.Type == groupType)
            {
                data[2] = Convert.ToByte((int.Parse(scene.Id) + DcaConfiguration.EcgNumber + 1));
            }
            else
            {
                data[2] = Convert.ToByte((int.Parse(scene.Id) + 1));
            }

            // Brightness is written as text parsed straight to a byte, so it has to be a plain
            // number here.
            data[3] = Convert.ToByte(scene.Brightness);


            if (scene.DeviceType == UniqueTypeEnum.CW)
            {
                // The temperature is stored big-endian: "2700K" gives 2700, which is stored as
                // 0x0A, 0x8C. An unparsable value stores 0.
                int.TryParse(scene.ColourTemperature.Split('K')[0], out int CW);
                data[4] = (byte)((CW >> 8) & 0xFF);
                data[5] = (byte)(CW & 0xFF);
            }


            if (scene.DeviceType == UniqueTypeEnum.RGB)
            {
                var colour = CommonMethod.ColourRGBW(scene.Colour);
                data[4] = (byte)colour.ColorR;
                data[5] = (byte)colour.ColorG;
                data[6] = (byte)colour.ColorB;
            }

            if (scene.DeviceType == UniqueTypeEnum.RGBW)
            {
                var colour = CommonMethod.ColourRGBW(scene.Colour);
                data[4] = (byte)colour.ColorR;
                data[5] = (byte)colour.ColorG;
                data[6] = (byte)colour.ColorB;
                data[7] = (byte)colour.ColorW;
            }

            if (scene.DeviceType == UniqueTypeEnum.XY)
            {
                // X and Y are multiplied by XyConvertValue, truncated to int and stored big-endian
                // in bytes 4-5 and 6-7.
                var colour = CommonMethod.ColourRGBW(scene.Colour);
                //高8位
                data[4] = (byte)(((int)(colour.ColorX * DcaConfiguration.XyConvertValue) >> 8) & 0xFF);
                //低8位
                data[5] = (byte)(((int)(colour.ColorX * DcaConfiguration.XyConvertValue)) & 0xFF);
                //高8位
                data[6] = (byte)(((int)(colour.ColorY * DcaConfiguration.XyConvertValue) >> 8) & 0xFF);
                //低8位
                data[7] = (byte)(((int)(colour.ColorY * DcaConfiguration.XyConvertValue)) & 0xFF);
            }
            // Byte 9 is the numeric value of the device type, which the receiver compares against
            // the enum values.
            data[9] = Convert.ToByte(scene.DeviceType);
            return data;
        }
        /// <summary>
        /// Returns value with one bit set or cleared: SetBit(0b0001, 2, true) gives 0b0101.
        /// Positions outside 0 to 7 return value unchanged.
        /// </summary>
        public static byte SetBit(byte value, int bitPosition, bool bitValue)
        {
            if (bitPosition < 0 || bitPosition > 7)
                return value;
            return (byte)(bitValue ? (value | (1 << bitPosition)) : (value & ~(1 << bitPosition)));
        }

        /// <summary>
        /// 通用发送场景配置
        /// </summary>
        /// <param name="scenes"></param>
        /// <param name="sceneNo"></param>
        private void CommSceneConfig(List<SceneManageViewModel> scenes, string sceneNo)
        {
            //场景列表为空的时候直接下发空数据
            if (scenes?.Count == 0)
            {
                sendSceneManage.GlobalSceneKnxSeq(GlobalDataViewModel.Instance.ChannelValue, sceneNo, "");
                return;
            }
            string devno = "";
            // Each entry goes out as its own SceneConfig frame, and its 1-based combined number is
            // appended to devno. Single unit "0" adds "|1"; group "2" adds "|" followed by
            // EcgNumber+3.
            foreach (var scene in scenes)
            {
                var model = CreateSceneManageModel(scene);
                sendSceneManage.SceneConfig(model);
                //拼接设备序号
                if (model.Type == ecgType)
                {
                    devno += string.Format("|{0}", int.Parse(model.Number) + 1);
                }
                else
                {
                    devno += string.Format("|{0}", int.Parse(model.Number) + DcaConfiguration.EcgNumber + 1);
                }
            }
            // The sequence is sent after all entries and gives the device the list order that
            // GlobalSceneKnxSeq applies on read.
            sendSceneManage.GlobalSceneKnxSeq(GlobalDataViewModel.Instance.ChannelValue, sceneNo, devno);
        }
        #endregion

        /// <summary>
        /// 全部场景配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllSceneConfig_Click(object sender, RoutedEventArgs e)
        {
            // Folds the page's current entries back into the global list first, so unsaved edits
            // to the visible scene are included in the send. Only this channel's entries are
            // replaced and sent, since every frame goes out on this channel.
            var channel = GlobalDataViewModel.Instance.ChannelValue;
            GlobalDataModel.AllSceneList.RemoveAll(r => r.SceneId == sceneId && r.Channel == channel);
            foreach (var item in currentSceneList)
            {
                item.KnxSceneId = KnxSceneComb?.SelectedValue?.ToString();
                GlobalDataModel.AllSceneList.Add(item);
            }
            // From here on, only this channel's entries are used.
            var channelScenes = GlobalDataModel.AllSceneList.Where(w => w.Channel == channel).ToList();

            // For each scene id, the KNX number and fade time come from the first entry with that
            // id. Scenes without entries stay null and become empty fields.
            var knxSeq = new string[DcaConfiguration.SceneNumber];
            var timeSeq = new string[DcaConfiguration.SceneNumber];
            foreach (var item in channelScenes.GroupBy(x => x.SceneId).Select(g => g.First()).ToList())
            {
                knxSeq[int.Parse(item.SceneId)] = item.KnxSceneId;
                timeSeq[int.Parse(item.SceneId)] = item.GradientTime;
            }

            // Nothing is sent when no entry on this channel has a KNX number other than
            // noAssignment.
            if (!channelScenes.Where(w => w.KnxSceneId != noAssignment.ToString()).Any())
            {
                return;
            }
            if (GlobalDataModel.Version > version)
            {
                sendSceneManage.SendKnxSceneNos(GlobalDataViewModel.Instance.ChannelValue, "|" + string.Join("|", knxSeq));
                sendSceneManage.SendSceneFadeTime(GlobalDataViewModel.Instance.ChannelValue, "|" + string.Join("|", timeSeq));
            }

            // Each scene is then sent on its own. Scenes with no entries, or whose entries all
            // lack a KNX number, are skipped.
            for (int i = 0; i < DcaConfiguration.SceneNumber; i++)
            {
                var allScenes = channelScenes.Where(w => w.SceneId == i.ToString());
                var existingScenes = allScenes.Where(f => f.KnxSceneId != noAssignment.ToString());
                if (allScenes == null || !allScenes.Any())
                {
                    continue;
                }
                if (existingScenes == null || !existingScenes.Any())
                {
                    continue;
                }
                if (GlobalDataModel.Version > version)
                {
                    OptimizeCommSceneConfig(allScenes != null ? allScenes.ToList() : null);
                }
                else
                {
                    CommSceneConfig(allScenes != null ? allScenes.ToList() : null, i.ToString());
                }
            }
        }

        /// <summary>
        /// 描述场景名称视图事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput fires before the text box changes, so the new description is built
            // as the current text plus the typed characters.
            foreach (var item in currentSceneList)
            {
                item.SceneDescription = SceneDisplay.Text + e.Text;
            }
        }

        /// <summary>
        /// 弹框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The cell's TabIndex picks the dialog: -2 opens brightness, 4 colour temperature and
            // 5 colour. Other cells do nothing.
            var dataGridCell = sender as DataGridCell;
            var content = dataGridCell.Content as ContentPresenter;
            var data = (SceneManageViewModel)content.DataContext;
            var chl = GlobalDataViewModel.Instance.ChannelValue;
            
            if (dataGridCell.TabIndex == -2)
            {
                ShowDialogModel showDialog = new ShowDialogModel
                {
                    IsVisibility = Visibility.Collapsed,
                    Chl = chl,
                    Adr = data.Id,
                    LastTimeBrightnessVal = data.Brightness.Split('%')[0]
                };

                Brightness bright = new Brightness(showDialog);
                Window window = new Window();
                window.Content = bright;
                window.Width = 350;
                window.Height = 250;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Title = "";
                // The dialog reports back through brightnessChanged, and a null value stores an
                // empty brightness.
                bright.brightnessChanged += (string val) =>
                {
                    data.Brightness = val ?? "";
                };
                window.ShowDialog();
            }
            else if (dataGridCell.TabIndex == 4)
            {
                // Entries whose type doesn't use a temperature hold "N/A" and get no dialog.
                if (data.ColourTemperature == nothing)
                {
                    return;
                }
                ShowDialogModel showDialog = new ShowDialogModel();
                showDialog.IsVisibility = Visibility.Collapsed;
                showDialog.Chl = chl;
                showDialog.Adr = data.Id;
                showDialog.DeviceType = data.DeviceType;
                showDialog.LastTimeColorTemperatureVal = data.ColourTemperature.Split('K')[0];
                // The slider range comes from the device's cached minimum and maximum when a
                // minimum is set. Otherwise it uses DcaConfiguration's defaults.
                var deviceInfo = CommonCacheMethod.DeviceInfo(chl, data.Id);
                if (deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.MinColourTemperature))
                {
                    showDialog.MinColorTemperatureVal = int.Parse(deviceInfo.MinColourTemperature);
                    showDialog.MaxColorTemperatureVal = int.Parse(deviceInfo.MaxColourTemperature);
                }
                else
                {
                    //使用默认值
                    showDialog.MinColorTemperatureVal = DcaConfiguration.MinColourTemperatureValue;
                    showDialog.MaxColorTemperatureVal = DcaConfiguration.MaxColourTemperatureValue;
                }
                ColourTemperature colorTemperature = new ColourTemperature(showDialog);
                Window window = new Window();
                window.Content = colorTemperature;
                window.Width = 350;
                window.Height = 200;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Tag = $"{chl},{data.Id}";
                colorTemperature.colorTemperatureChanged = (string v, Color color) =>
                {
                    // The dialog's value gets a "K" suffix, which CreateSceneManageModel and
                    // SceneValueToByte remove again before sending.
                    data.ColourTemperature = v + "K";
                    data.ColourTemperatureBackground = color.ToString();
                };
                window.ShowDialog();
            }
            else if (dataGridCell.TabIndex == 5)
            {
                if (data.Colour == nothing)
                {
                    return;
                }
                ShowDialogModel showDialog = new ShowDialogModel
                {
                    IsVisibility = Visibility.Collapsed,
                    Chl = chl,
                    Adr = data.Id,
                    DeviceType = data.DeviceType,
                    LastTimeColourVal = CommonMethod.ColourRGBW(data.Colour)
                };

                Window window = new Window()
                {
                    Width = 350,
                    Height = 300,
                    WindowStyle =WindowStyle.SingleBorderWindow,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Tag = $"{chl},{data.Id}",
                };

                // The picker depends on the colour's segment count or the type: more than two
                // segments or an RGB/RGBW type opens the RGB picker; exactly two segments or an XY
                // type opens the XY picker.
                if (data.Colour.DataFrameSplit().Length > 2 || data.DeviceType ==UniqueTypeEnum.RGB || data.DeviceType == UniqueTypeEnum.RGBW)
                {
                    ColorPickerRgb color = new ColorPickerRgb(showDialog);
                    color.colorValueChanged += (ColourModel colour) =>
                    {
                        if (data.DeviceType == UniqueTypeEnum.RGB)
                        {
                            data.Colour = CommonMethod.ColourGRB(colour);
                        }
                        else
                        {
                            data.Colour = CommonMethod.ColourGRBW(colour);
                        }
                        // After an RGB pick the brightness is recomputed from the colour, the same
                        // way as in AddSceneCacheList.
                        data.Brightness =CommonMethod.RgbToHsv(colour.ColorR, colour.ColorG, colour.ColorB, colour.ColorW).Item3.ToString();
                    };
                    window.Content = color;
                }
                else if (data.Colour.DataFrameSplit().Length == 2 || data.DeviceType == UniqueTypeEnum.XY)
                {
                    ColorPickerXY color = new ColorPickerXY(showDialog);
                    color.colorValueChanged += (ColourModel colour) =>
                    {
                        data.Colour = string.Format("X:{0};Y:{1}", colour.ColorX, colour.ColorY);
                    };
                    window.Content = color;
                }
                window.ShowDialog();
            }
        }

        /// <summary>
        /// 单元格按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridCell_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 保持命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked_Keep(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 渐变时间变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GradientTimeComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The fade time is taken from the index, which equals the value because the options
            // run from 0 to 255 in order.
            foreach (var item in currentSceneList)
            {
                item.GradientTime = GradientTimeComb.SelectedIndex.ToString();
            }
        }

        /// <summary>
        /// 导入场景配置信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneConfigImport_Click(object sender, RoutedEventArgs e)
        {

            //打开文件操作对话框
            var openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = LangHelper.Lang("lang2024042601") + "(*.json)|*.json"
            };

            //显示对话框并选择文件
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            string filePaths = openFileDialog.FileName;
            // Only files whose path contains "SceneConfiguration.json" are accepted.
            if (!filePaths.Contains("SceneConfiguration.json"))
            {
                MessageBoxHelper.Warn(LangHelper.Lang("lang2024112001"));
                return;
            }
            var result = SceneConfigImportView(filePaths);
            if (result)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024050501"));
            }
            else
            {
                MessageBoxHelper.Error(LangHelper.Lang("lang2024050502"));

            }
        }

        /// <summary>
        /// 导入场景配置信息
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SceneConfigImportView(string filePath)
        {
            try
            {
                // Exceptions in the dispatched action propagate through Invoke, so a bad file
                // reaches the catch and returns false. A file that deserialises to nothing
                // imports nothing and returns false too.
                bool imported = false;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    string jsonContent = File.ReadAllText(filePath);
                    JavaScriptSerializer serialize = new JavaScriptSerializer();
                    var info = serialize.Deserialize<SceneManageCache>(jsonContent);
                    if (info == null)
                    {
                        return;
                    }
                    // The import shows the scene selected in the combo. Its KNX number, fade time
                    // and description come from its last matching entry in the file.
                    sceneId = SceneComb.SelectedIndex.ToString();
                    var allScene = info.AllSceneList.Where(w => w.SceneId == sceneId && w.Channel == GlobalDataViewModel.Instance.ChannelValue).ToList();
                    // With no entry for this scene and channel the KNX combo shows "No assignm".
                    int knxSceneId = noAssignment;
                    int gradientTime = 0;
                    string display = "";
                    foreach (var item in allScene)
                    {
                        // int.Parse throws on a missing KNX number or fade time, before anything
                        // has been replaced.
                        knxSceneId = int.Parse(item.KnxSceneId);
                        gradientTime = int.Parse(item.GradientTime);
                        display = item.SceneDescription;
                    }
                    // The whole global list and the ETS data are replaced by the file's contents,
                    // for all scenes and channels.
                    GlobalDataModel.AllSceneList = info.AllSceneList;
                    currentSceneList.Clear();
                    foreach (var item in allScene)
                    {
                        currentSceneList.Add(item);
                    }
                    GlobalDataModel.EtsDataInfos = info.EtsDataInfos;
                    KnxSceneComb.SelectedValue = knxSceneId;
                    // The fade time is set by index, which equals the value in this combo.
                    GradientTimeComb.SelectedIndex = gradientTime;
                    SceneDisplay.Text = display;
                    TreeView();
                    imported = true;
                }));
                return imported;
            }
            catch (Exception)
            {
                //序列化失败
                return false;
            }
        }

        /// <summary>
        /// DataGrid模拟ScrollViewer滚动速度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //找到DataGrid外层的ScrollViewer
            ScrollViewer scrollViewer = CommonMethod.FindParentScrollViewer(sender as UIElement);
            // The wheel event is raised again on the outer ScrollViewer and marked handled here,
            // so the page scrolls rather than the grid keeping the wheel.
            if (scrollViewer != null)
            {
                //手动出发MouseWheel事件
                MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                args.RoutedEvent = MouseWheelEvent;
                scrollViewer.RaiseEvent(args);
            }
            //阻止或者关闭默认事件
            e.Handled = true;
        }

        /// <summary>
        /// 场景选择下拉框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneComb_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
             if (comboBox != null)
            {
                //等待下拉项生成后再设置样式
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in comboBox.Items)
                    {
                        if (item is KeyValuePair<string, int> kvp)
                        {
                            // A scene is highlighted when the global list has entries for it on
                            // this channel or, failing that, when the visible list has entries
                            // with that id.
                            var comboBoxItem = comboBox.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                            if (comboBoxItem != null)
                            {
                                //检测是否存在数据
                                if (GlobalDataModel.AllSceneList.Where(w => w.SceneId == kvp.Value.ToString() && w.Channel == GlobalDataViewModel.Instance.ChannelValue).Any())
                                {
                                    comboBoxItem.Foreground = Brushes.Orange; // 设置为橙色
                                    comboBoxItem.FontWeight = FontWeights.Bold; // 设置字体粗细为 Bold
                                }
                                else
                                {
                                    comboBoxItem.Foreground = Brushes.Black; // 设置为黑色
                                    comboBoxItem.FontWeight = FontWeights.Normal; // 设置字体粗细为 Normal
                                    if (currentSceneList.Where(w => w.SceneId == kvp.Value.ToString()).Count() > 0)
                                    {
                                        comboBoxItem.Foreground = Brushes.Orange; // 设置为橙色
                                        comboBoxItem.FontWeight = FontWeights.Bold; // 设置字体粗细为 Bold
                                    }
                                }
                            }
                        }
                    }
                }), DispatcherPriority.Render);
            }
        }
    }
}
