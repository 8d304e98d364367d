/*
 * Commands behind an address-change view: each ICommand is built on first read and wraps a private
 * handler. Confirm dispatches on SelectFunction, where "0" runs the swap in ChangeClick and any
 * other value runs CoverClick. Both paths first send address allocations through ISendDeviceManage
 * and stop with an error message at the first failure. Only after that do they rewrite the cached
 * device cards so that the card at UpdateAddress takes over the device data from CurrentAddress.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Windows.Input;

namespace DaliGatewayConfiguration.EventCommand;

public class UpdateAddressCommand : UpdateAddressViewModel
{
    /// <summary>
    /// Created once in the constructor; every allocation, deletion and lamp request in this class
    /// goes through it.
    /// </summary>
    private readonly ISendDeviceManage sendDeviceManage;
    /// <summary>
    /// Backing fields for the commands; each stays null until its property is first read.
    /// </summary>
    private RelayCommand confirmClickCommand;

    private RelayCommand coverClickCommand;

    private RelayCommand changeClickCommand;

    private RelayCommand switchClickCommand;

    private RelayCommand radioButtonCheckedCommand;

    public UpdateAddressCommand()
    {
        this.sendDeviceManage = new SendDeviceManage();
    }
    /// <summary>
    /// 确定
    /// </summary>
    public ICommand ConfirmClickCommand
    {
        get
        {
            if (confirmClickCommand is null)
            {
                confirmClickCommand = new RelayCommand(ConfirmClick);
            }
            return confirmClickCommand;
        }
    }

    /// <summary>
    /// 确定
    /// </summary>
    private void ConfirmClick(object obj)
    {
        // SelectFunction is set by RadioButtonChecked; any value other than "0", null included,
        // takes the cover path.
        if (SelectFunction == "0")//更改
        {
            ChangeClick(null);
        }
        else//覆盖
        {
            CoverClick(null);
        }
    }

    /// <summary>
    /// 覆盖
    /// </summary>
    public ICommand CoverClickCommand
    {
        get
        {
            if (coverClickCommand is null)
            {
                coverClickCommand = new RelayCommand(CoverClick);
            }
            return coverClickCommand;
        }
    }

    /// <summary>
    /// 覆盖
    /// </summary>
    private void CoverClick(object obj)
    {
        // This check runs before the empty check, so two empty addresses produce this warning
        // first.
        if (CurrentAddress == UpdateAddress)
        {
            MessageBoxHelper.Warn(LangHelper.Lang("lang2024112103"));
            return;
        }
        var comId = GlobalDataViewModel.Instance.ChannelValue;//获取单个通道
        if (string.IsNullOrEmpty(UpdateAddress))
        {
            MessageBoxHelper.Warn(LangHelper.Lang("lang2024092511"));
            return;
        }
        // updateInfo is the cached slot at the target address; a non-empty DeviceAddress means a
        // device sits there, so cover deletes it to free the address instead of swapping.
        var updateInfo = CommonCacheMethod.DeviceInfo(comId, UpdateAddress);
        if (!string.IsNullOrEmpty(updateInfo.DeviceAddress))
        {
            var resultD = sendDeviceManage.AskDeleteAddress(comId, UpdateAddress, DeviceStaticType.Control, false);
            if (!resultD)
            {
                MessageBoxHelper.Error(LangHelper.Lang("lang2024011902"));
                return;
            }
        }
        // Throughout this class the first address passed is the destination and the second the
        // device's present address.
        var result = sendDeviceManage.DeviceAddressAllot(comId, UpdateAddress, CurrentAddress, DeviceStaticType.Control, false);
        if (!result)
        {
            MessageBoxHelper.Error(LangHelper.Lang("lang2024011902"));
            return;
        }
        MessageBoxHelper.Info(LangHelper.Lang("lang2024011903"));
        var d = CommonCacheMethod.DeviceInfo(comId, CurrentAddress);
        if (d == null)
        {
            return;
        }
        // Snapshot of the target slot's own layout and ECG fields, taken before
        // DeviceControllersChange copies the moved device's data in; the lines below restore these
        // slot fields so only the device data moves.
        var currentInfo = updateInfo.Clone();
        CommonMethod.DeviceControllersChange(updateInfo, d.Clone());
        updateInfo.DeviceAddress = UpdateAddress;
        updateInfo.Row = currentInfo.Row;
        updateInfo.Column = currentInfo.Column;
        updateInfo.No = currentInfo.No;
        updateInfo.CardNo = currentInfo.CardNo;
        updateInfo.EcgAddress = currentInfo.EcgAddress;
        updateInfo.EcgAddressColor = currentInfo.EcgAddressColor;
        updateInfo.EcgcColourType = currentInfo.EcgcColourType;
        updateInfo.EcgType = currentInfo.EcgType;
        updateInfo.EcgDescription = currentInfo.EcgDescription;
        updateInfo.EcgImage = currentInfo.EcgImage;
        updateInfo.EcgName = currentInfo.EcgName;
        updateInfo.EcgUniqueType = currentInfo.EcgUniqueType;
        updateInfo.IsBrightnessType = currentInfo.IsBrightnessType;
        updateInfo.IsColourTempType = currentInfo.IsColourTempType;
        updateInfo.IsColourType = currentInfo.IsColourType;
        updateInfo.IsUpdateAddress = currentInfo.IsUpdateAddress;
        updateInfo.IsEcgOpenDcaConfig = currentInfo.IsEcgOpenDcaConfig;
        updateInfo.ViewCardStatus();
        CurrentAddress = UpdateAddress;
        // The source slot is reset to an empty, unknown-type entry because its device now lives at
        // UpdateAddress.
        d.DeviceAddress = "";
        d.DeviceAddressColor = "";
        d.DeviceType = DeviceTypeEnum.DT;
        d.DeviceColourType = ColourTypeEnum.LAM;
        d.DeviceUniqueType = UniqueTypeEnum.Unknown;
        d.ViewCardStatus();

        // Clearing UpdateAddress makes a repeated confirm stop at the empty-address warning.
        UpdateAddress = "";
    }

    /// <summary>
    /// 更换
    /// </summary>
    public ICommand ChangeClickCommand
    {
        get
        {
            if (changeClickCommand is null)
            {
                changeClickCommand = new RelayCommand(ChangeClick);
            }
            return changeClickCommand;
        }
    }

    /// <summary>
    /// 更改
    /// </summary>
    private void ChangeClick(object obj)
    {
        if (CurrentAddress == UpdateAddress)
        {
            MessageBoxHelper.Warn(LangHelper.Lang("lang2024112103"));
            return;
        }
        var comId = GlobalDataViewModel.Instance.ChannelValue;//获取单个通道
        if (string.IsNullOrEmpty(UpdateAddress))
        {
            MessageBoxHelper.Warn(LangHelper.Lang("lang2024092511"));
            return;
        }
        if (string.IsNullOrEmpty(CurrentAddress))
        {
            MessageBoxHelper.Warn(LangHelper.Lang("lang2024092511"));
            return;
        }
        var updateInfo = CommonCacheMethod.DeviceInfo(comId, UpdateAddress);
        var cAddress = "";
        var result = false;
        // An occupied target needs a three-step swap through a free address; for example, with
        // current 5, target 9 and free 12, the allocations are 12←9, 9←5, then 5←12.
        if (!string.IsNullOrEmpty(updateInfo.DeviceAddress))
        {
            // The free address is the No of the first cached entry without a device address; if
            // there is none, nothing is sent.
            foreach (var item in CommonCacheMethod.DeviceInfos())
            {
                if (string.IsNullOrEmpty(item.DeviceAddress))
                {
                    cAddress = item.No.ToString();
                    break;
                }
            }
            if (string.IsNullOrEmpty(cAddress))
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024112101"));
                return;
            }
            result = sendDeviceManage.DeviceAddressAllot(comId, cAddress, UpdateAddress, DeviceStaticType.Control, false);
            if (!result)
            {
                MessageBoxHelper.Error(LangHelper.Lang("lang2024011902"));
                return;
            }
        }
        var currentInfo = CommonCacheMethod.DeviceInfo(comId, CurrentAddress);
        result = sendDeviceManage.DeviceAddressAllot(comId, UpdateAddress, CurrentAddress, DeviceStaticType.Control, false);
        if (!result)
        {
            MessageBoxHelper.Error(LangHelper.Lang("lang2024011902"));
            return;
        }
        // Only the occupied case has a parked device to bring back; otherwise result still holds
        // true from the previous step.
        if (!string.IsNullOrEmpty(updateInfo.DeviceAddress))
        {
            result = sendDeviceManage.DeviceAddressAllot(comId, CurrentAddress, cAddress, DeviceStaticType.Control, false);
        }
        if (!result)
        {
            MessageBoxHelper.Error(LangHelper.Lang("lang2024011902"));
            return;
        }
        MessageBoxHelper.Info(LangHelper.Lang("lang2024011903"));
        // Both clones are taken before any card changes: cCurrentInfo carries the moving device's
        // data, and cUpdateInfo keeps the target slot's fields plus any displaced device.
        var cCurrentInfo = currentInfo.Clone();
        var cUpdateInfo = updateInfo.Clone();
        CommonMethod.DeviceControllersChange(updateInfo, cCurrentInfo);
        updateInfo.DeviceAddress = UpdateAddress;
        updateInfo.Row = cUpdateInfo.Row;
        updateInfo.Column = cUpdateInfo.Column;
        updateInfo.No = cUpdateInfo.No;
        updateInfo.CardNo = cUpdateInfo.CardNo;
        updateInfo.EcgAddress = cUpdateInfo.EcgAddress;
        updateInfo.EcgAddressColor = cUpdateInfo.EcgAddressColor;
        updateInfo.EcgcColourType = cUpdateInfo.EcgcColourType;
        updateInfo.EcgType = cUpdateInfo.EcgType;
        updateInfo.EcgDescription = cUpdateInfo.EcgDescription;
        updateInfo.EcgImage = cUpdateInfo.EcgImage;
        updateInfo.EcgName = cUpdateInfo.EcgName;
        updateInfo.EcgUniqueType = cUpdateInfo.EcgUniqueType;
        updateInfo.IsBrightnessType = cUpdateInfo.IsBrightnessType;
        updateInfo.IsColourTempType = cUpdateInfo.IsColourTempType;
        updateInfo.IsColourType = cUpdateInfo.IsColourType;
        updateInfo.IsUpdateAddress = cUpdateInfo.IsUpdateAddress;
        updateInfo.IsEcgOpenDcaConfig = cUpdateInfo.IsEcgOpenDcaConfig;
        updateInfo.ViewCardStatus();
        // An empty snapshot address means the target was free, so the source is emptied as in
        // CoverClick; otherwise it receives the displaced device's data and keeps its own slot
        // fields.
        if (string.IsNullOrEmpty(cUpdateInfo?.DeviceAddress))
        {
            currentInfo.DeviceAddress = "";
            currentInfo.DeviceAddressColor = "";
            currentInfo.DeviceType = DeviceTypeEnum.DT;
            currentInfo.DeviceColourType = ColourTypeEnum.LAM;
            currentInfo.DeviceUniqueType = UniqueTypeEnum.Unknown;
            currentInfo.ViewCardStatus();
        }
        else
        {
            CommonMethod.DeviceControllersChange(currentInfo, cUpdateInfo);
            currentInfo.DeviceAddress = CurrentAddress;
            currentInfo.Row = cCurrentInfo.Row;
            currentInfo.Column = cCurrentInfo.Column;
            currentInfo.No = cCurrentInfo.No;
            currentInfo.CardNo = cCurrentInfo.CardNo;
            currentInfo.EcgAddress = cCurrentInfo.EcgAddress;
            currentInfo.EcgAddressColor = cCurrentInfo.EcgAddressColor;
            currentInfo.EcgcColourType = cCurrentInfo.EcgcColourType;
            currentInfo.EcgType = cCurrentInfo.EcgType;
            currentInfo.EcgDescription = cCurrentInfo.EcgDescription;
            currentInfo.EcgImage = cCurrentInfo.EcgImage;
            currentInfo.EcgName = cCurrentInfo.EcgName;
            currentInfo.EcgUniqueType = cCurrentInfo.EcgUniqueType;
            currentInfo.IsBrightnessType = cCurrentInfo.IsBrightnessType;
            currentInfo.IsColourTempType = cCurrentInfo.IsColourTempType;
            currentInfo.IsColourType = cCurrentInfo.IsColourType;
            currentInfo.IsUpdateAddress = cCurrentInfo.IsUpdateAddress;
            currentInfo.IsEcgOpenDcaConfig = cCurrentInfo.IsEcgOpenDcaConfig;
            currentInfo.ViewCardStatus();
        }
        // CurrentAddress follows the moved device, and UpdateAddress is cleared for the next
        // entry.
        CurrentAddress = UpdateAddress;
        UpdateAddress = "";
    }

    /// <summary>
    /// 开关
    /// </summary>
    public ICommand SwitchClickCommand
    {
        get
        {
            if (switchClickCommand is null)
            {
                switchClickCommand = new RelayCommand(SwitchClick);
            }
            return switchClickCommand;
        }
    }

    /// <summary>
    /// 测试开关
    /// </summary>
    private void SwitchClick(object obj)
    {
        var comId = GlobalDataViewModel.Instance.ChannelValue;//获取单个通道
        string address = "", data;
        // "1" acts on UpdateAddress and anything else on CurrentAddress; ToString is called on
        // obj, so obj must not be null.
        if (obj.ToString() == "1")
        {
            address = UpdateAddress;
            if (string.IsNullOrEmpty(UpdateAddress))
            {
                MessageBoxHelper.Warn(LangHelper.Lang("lang2024092511"));
                return;
            }
            // An icon name containing "NoLamp" sends "1" and flips to "Lamp"; any other name sends
            // "0" and flips to "NoLamp".
            if (UpdateAddressImage.Contains("NoLamp"))
            {
                data = "1";
                UpdateAddressImage = "Lamp";
            }
            else
            {
                data = "0";
                UpdateAddressImage = "NoLamp";
            }
        }
        else
        {
            address = CurrentAddress;
            if (CurrentAddressImage.Contains("NoLamp"))
            {
                data = "1";
                CurrentAddressImage = "Lamp";
            }
            else
            {
                data = "0";
                CurrentAddressImage = "NoLamp";
            }
        }
        // The icon is flipped before this request, whatever its outcome.
        sendDeviceManage.DeviceControl(comId, address, "0", "swh", data, DeviceStaticType.Control);
    }

    /// <summary>
    /// 单选发生变化
    /// </summary>
    public ICommand RadioButtonCheckedCommand
    {
        get
        {
            if (radioButtonCheckedCommand is null)
            {
                radioButtonCheckedCommand = new RelayCommand(RadioButtonChecked);
            }
            return radioButtonCheckedCommand;
        }
    }

    /// <summary>
    /// 单选发生变化
    /// </summary>
    private void RadioButtonChecked(object obj)
    {
        // ConfirmClick compares this stored string to "0" to choose between swap and cover.
        SelectFunction = obj.ToString();
    }
}
