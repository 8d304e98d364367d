/*
 * Shows a dimming-curve picker filled from the common curve list, and moves the device's reported
 * curve index onto the combo box on the UI thread.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views.CustomComponent
{
    /// <summary>
    /// CustomDimmingCurve.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDimmingCurve : UserControl
    {
        public CustomDimmingCurve()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            DimmingCurveComb.ItemsSource = CommonMap.DimmingCurve;
            // Plain assignment replaces any earlier handler, so only the most recently built
            // control gets reported curves.
            ReceiveDeviceManage.delegateDeviceDimmingCurve = SetDimmingCurve;
        }

        public void SetDimmingCurve(int value)
        {
            try
            {
                // The callback can arrive off the UI thread; Invoke blocks until the selection is
                // set, and errors thrown inside are logged.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The value is used as a position in CommonMap.DimmingCurve.
                    DimmingCurveComb.SelectedIndex = value;
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(string.Format("【设置调光曲线】{0}", ex));
            }
        }
    }
}
