/*
 * Models a node of a checkable tree whose IsChecked is tri-state: true, false, or null for partly
 * checked. Setting IsChecked to true or false pushes that value down to every child, then
 * recomputes the parent from its children. A change anywhere therefore ripples both down and up
 * through recursive setter calls. The recursion stops because the setter does nothing when the
 * value is unchanged. Brightness, colour and colour temperature are carried as plain strings.
 */
using DaliGatewayConfiguration.Enums;
using System.Collections.ObjectModel;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class SceneTreeNodeModel : ViewModelBase
    {
        /// <summary>
        /// This constructor leaves ChildNode null; only the longer constructors create an empty
        /// collection. The IsChecked logic tolerates a null ChildNode on this node but not on its
        /// parent.
        /// </summary>
        public SceneTreeNodeModel()
        {
            isChecked = false;
        }

        public SceneTreeNodeModel(SceneTreeNodeModel parent, string treeType, string nodeName, string nodeNo, UniqueTypeEnum deviceType, string brightness = "0", string colour = "", string colourTemperature = "") : this()
        {
            Parent = parent;
            TreeType = treeType;
            NodeName = nodeName;
            NodeNo = nodeNo;
            DeviceType = deviceType;
            Brightness = brightness;
            Colour = colour;
            ColourTemperature = colourTemperature;
            childNode = new ObservableCollection<SceneTreeNodeModel>();
        }

        public SceneTreeNodeModel(SceneTreeNodeModel parent, string treeType, string nodeName, string nodeNo, UniqueTypeEnum deviceType, bool? bChecked, string brightness = "0", string colour = "", string colourTemperature = "") : this(parent, treeType, nodeName, nodeNo, deviceType, brightness, colour, colourTemperature)
        {
            // Assigns the field directly, so the initial state does not propagate to children or
            // to the parent.
            isChecked = bChecked;
        }

        /// <summary>
        /// 树节点父类
        /// </summary>
        public SceneTreeNodeModel Parent = null;

        /// <summary>
        /// 类别（区域、通道、灯光）
        /// </summary>
        public string TreeType { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        ///  唯一标识 
        /// </summary>
        public string NodeNo { get; set; }

        /// <summary>
        /// 灯光类型
        /// </summary>
        public UniqueTypeEnum DeviceType { get; set; }

        /// <summary>
        /// 亮度
        /// </summary>
        public string Brightness { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        public string Colour { get; set; }

        /// <summary>
        /// 色温
        /// </summary>
        public string ColourTemperature { get; set; }

        bool? isChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                    if (isChecked == true)
                    {
                        if (this.childNode != null)
                        {
                            foreach (SceneTreeNodeModel item in this.childNode)
                            {
                                // Trace for a parent with two unchecked children that is set to
                                // true. The first child sees its sibling still false and sets the
                                // parent to null, which passes null further up. The second child
                                // then finds both children true and sets the parent back to true.
                                // That re-runs this branch with no child changes and recomputes
                                // the grandparent.
                                item.IsChecked = true;
                            }
                        }

                        if (this.Parent != null)
                        {
                            // The parent becomes true only when every sibling, this node included,
                            // is true; any false or null sibling makes the parent null.
                            bool ret = false;
                            foreach (SceneTreeNodeModel item in this.Parent.ChildNode)
                            {
                                if (item.IsChecked != true)
                                {
                                    ret = true;
                                    break;
                                }
                            }
                            if (ret)
                                this.Parent.IsChecked = null;
                            else
                                this.Parent.IsChecked = true;
                        }
                    }
                    else if (isChecked == false)
                    {
                        if (this.childNode != null)
                        {
                            foreach (SceneTreeNodeModel item in this.childNode)
                            {
                                item.IsChecked = false;
                            }
                        }

                        if (this.Parent != null)
                        {
                            bool ret = false;
                            foreach (SceneTreeNodeModel item in this.Parent.ChildNode)
                            {
                                if (item.IsChecked != false)
                                {
                                    ret = true;
                                    break;
                                }
                            }
                            if (ret)
                                this.Parent.IsChecked = null;
                            else
                                this.Parent.IsChecked = false;
                        }
                    }
                    else
                    {
                        // A partly checked node leaves its children as they are and always makes
                        // its parent partly checked too.
                        if (this.Parent != null)
                            this.Parent.IsChecked = null;
                    }
                }
            }
        }

        ObservableCollection<SceneTreeNodeModel> childNode;
        /// <summary>
        /// 子节点集合
        /// </summary>
        public ObservableCollection<SceneTreeNodeModel> ChildNode
        {
            get { return childNode; }
            // Replacing the collection raises no notification and does not set Parent on the new
            // items, so callers must link each child's Parent themselves.
            set
            {
                childNode = value;
            }
        }
    }
}
