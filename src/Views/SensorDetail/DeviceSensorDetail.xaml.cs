using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Windows;

namespace DaliGatewayConfiguration.Views.SensorDetail
{
	/// <summary>
	/// DeviceSensorDetail.xaml 的交互逻辑
	/// </summary>
	public partial class DeviceSensorDetail : Window
	{
		public DeviceSensorDetailViewModel viewModel = new DeviceSensorDetailViewModel();
		private ISendDeviceManage sendDeviceManage;
		/// <summary>
		/// 传感器设备详细页构造函数
		/// </summary>
		/// <param name="vm"></param>
		public DeviceSensorDetail(DeviceSensorDetailViewModel vm)
		{
			InitializeComponent();
            Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
			//发送指令文件
			sendDeviceManage = new SendDeviceManage();
			// Keeps the address the device has now, so the gateway is told which device to
			// re-address.
			oldAddress = vm.SensorAddress;
			viewModel = vm;
            DataContext = viewModel;
			//接收设备的改变信息
			ReceiveDeviceManage.delegateSensorChangeStatus = SensorChangeStatus;
			// A closed window takes no more updates and is not kept alive by the delegate.
			Closed += (sender, e) =>
			{
				if (ReceiveDeviceManage.delegateSensorChangeStatus == SensorChangeStatus)
				{
					ReceiveDeviceManage.delegateSensorChangeStatus = null;
				}
			};
		}

		private string oldAddress = "";
		private void SendButton_Click(object sender, RoutedEventArgs e)
		{
			//不为空才发脚本
			if (string.IsNullOrEmpty(viewModel.SensorAddress))
			{
				MessageBoxHelper.Info(LangHelper.Lang("lang2024092511"));
				return;
			}

			var newSensorAddress = viewModel.SensorAddress;

			// No command is sent if the address did not change.
			if (newSensorAddress == oldAddress)
			{
				MessageBoxHelper.Info(LangHelper.Lang("lang2024070201"));
				return;
			}

			//发送指令给网关
			// Once the gateway has taken the new address, it is the one a later change starts from.
			if (sendDeviceManage.DeviceAddressAllot(GlobalDataViewModel.Instance.ChannelValue, newSensorAddress, oldAddress, DeviceStaticType.Sensor,true))
			{
				oldAddress = newSensorAddress;
			}
		}

		private void SyncButton_Click(object sender, RoutedEventArgs e)
		{
			//不为空才发脚本
			if (string.IsNullOrEmpty(viewModel.No))
			{
				MessageBoxHelper.Info(LangHelper.Lang("lang2024092511"));
				return;
			}
			// The shown number starts at 1; the gateway expects a 0-based index, so "1" is sent as
			// "0". Non-numeric text throws here.
			int no = int.Parse(viewModel.No) - 1;//更新设备状态，先减1,设备编号从0开始
			//发送指令给网关
			sendDeviceManage.DeviceStatus(GlobalDataViewModel.Instance.ChannelValue, no.ToString(), DeviceStaticType.Sensor, 3);
		}

		private void SensorChangeStatus(DeviceSensorInfoViewModel model)
		{
			if (model == null)
			{
				return;
			}

            viewModel.Brightness = model.CurrentBrightness;
            viewModel.SensorStatusDescription = model.DeviceStatusDescription;
        }
	}
}
