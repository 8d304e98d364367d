/*
 * Holds a current and a new address, each paired with an image path, plus a selected function
 * code. Bound views are notified only when a value actually changes. The image setters take a bare
 * image name and store a resource path built from DcaConfiguration.DLLPath, the Images folder and
 * a .png suffix.
 */
using DaliGatewayConfiguration.Common;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class UpdateAddressViewModel : ViewModelBase
    {
        private string currentAddress;
        /// <summary>
        /// Starts as the bare name rather than a full path, so the getter returns "NoLamp" until
        /// another name is assigned. Assigning "NoLamp" first equals this value and is ignored.
        /// </summary>
        private string currentAddressImage = "NoLamp";
        /// <summary>
        /// Prefix shared by both image setters. For example, the name "Lamp" becomes this prefix
        /// followed by "Lamp.png".
        /// </summary>
        private string path = DcaConfiguration.DLLPath + ";component/Images/";
        public string CurrentAddress
        {
            get
            {
                return currentAddress;
            }
            set
            {
                if (currentAddress != value)
                {
                    currentAddress = value;
                    OnPropertyChanged("CurrentAddress");
                }
            }
        }

        public string CurrentAddressImage
        {
            get
            {
                return currentAddressImage;
            }
            set
            {
                // The stored value is the full path; a bare name or a path equal to it changes
                // nothing.
                if (currentAddressImage != value && currentAddressImage != path + value + ".png")
                {
                    currentAddressImage = path + value + ".png";
                    OnPropertyChanged("CurrentAddressImage");
                }
            }
        }

        private string updateAddress;
        private string updateAddressImage = "NoLamp";
        public string UpdateAddress
        {
            get
            {
                return updateAddress;
            }
            set
            {
                if (updateAddress != value)
                {
                    updateAddress = value;
                    OnPropertyChanged("UpdateAddress");
                }
            }
        }

        public string UpdateAddressImage
        {
            get
            {
                return updateAddressImage;
            }
            set
            {
                // Follows the same rule as CurrentAddressImage: reassigning the name already
                // shown, or its full path, raises nothing.
                if (updateAddressImage != value && updateAddressImage != path + value + ".png")
                {
                    updateAddressImage = path + value + ".png";
                    OnPropertyChanged("UpdateAddressImage");
                }
            }
        }

        /// <summary>
        /// Holds the text "0" by default. The setter does not check the value against any set of
        /// codes.
        /// </summary>
        private string selectFunction = "0";
        public string SelectFunction
        {
            get
            {
                return selectFunction;
            }
            set
            {
                if (selectFunction != value)
                {
                    selectFunction = value;
                    OnPropertyChanged("SelectFunction");
                }
            }
        }
    }
}
