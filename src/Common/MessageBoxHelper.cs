/*
 * Reports messages to the user. Each method writes the text and a colour into the global view
 * model, then shows either a toast or, for Error, a modal MyMessageBox. DetailErrorInfo turns a
 * list of failed gateway messages into one summary. It sorts each message by command and function,
 * pulls the affected address or scene numbers out of its data text and removes duplicates, then
 * shows the result through Error. For some functions it stops early with a fixed message instead.
 */
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DaliGatewayConfiguration.Common
{
    public static class MessageBoxHelper
    {
        
        
        /// <summary>
        /// Green text. The view model text is set even when val is empty, but a toast appears only
        /// for non-empty text.
        /// </summary>
        public static void Info(string val)
        {
            GlobalDataViewModel.Instance.MessageBoxText = val;
            GlobalDataViewModel.Instance.MessageBoxTextColor = "#179811";
            if(!string.IsNullOrEmpty(val))
                ToastMessage.ShowMsg(val, ToastMessage.MsgState.Info);
        }

        /// <summary>
        /// Red text plus an error toast. ErrorToast below does exactly the same.
        /// </summary>
        public static void ErrorPrint(string val)
        {
            GlobalDataViewModel.Instance.MessageBoxText = val;
            GlobalDataViewModel.Instance.MessageBoxTextColor = "#B62222";
            ToastMessage.ShowMsg(val, ToastMessage.MsgState.Error);
        }


        public static void ErrorToast(string val)
        {
            GlobalDataViewModel.Instance.MessageBoxText = val;
            GlobalDataViewModel.Instance.MessageBoxTextColor = "#B62222";
            ToastMessage.ShowMsg(val, ToastMessage.MsgState.Error);
        }

        /// <summary>
        /// Builds and shows the dialog on the UI thread. Dispatcher.Invoke is synchronous and
        /// ShowDialog is modal, so the caller waits until the box is closed. The view model text is
        /// set before the dialog is created.
        /// </summary>
        public static void Error(string val) {
            GlobalDataViewModel.Instance.MessageBoxText = val;
            GlobalDataViewModel.Instance.MessageBoxTextColor = "#B62222";
            Application.Current.Dispatcher.Invoke(() =>
                   {
                       Window mainFormWindow = Application.Current.MainWindow;
                       MyMessageBox myMessageBox = new MyMessageBox
                       {
                           WindowStartupLocation = WindowStartupLocation.CenterScreen
                       };

                       // Making the main window the owner keeps the box above it; without a main
                       // window the box opens unowned.
                       if (mainFormWindow != null && myMessageBox.Owner == null)
                       {
                           myMessageBox.Owner = mainFormWindow;
                       }
                       myMessageBox.ShowDialog();
                   }
            );
        }

        /// <summary>
        /// Amber text with a warning toast.
        /// </summary>
        public static void Warn(string val)
        {
            GlobalDataViewModel.Instance.MessageBoxText = val;
            GlobalDataViewModel.Instance.MessageBoxTextColor = "#F0A609";
            ToastMessage.ShowMsg(val, ToastMessage.MsgState.Warn);
        }

        /// <summary>
        /// An empty list returns with no message, and a null list throws, which the catch turns
        /// into an Error dialog. Null entries are skipped.
        /// </summary>
        public static void DetailErrorInfo(List<KnxMessageModel<string>> errorInfos)
        {
            try
            {
                string errorMsg = "";
                string funMsg = "";
                List<int> items = new List<int>();
                if (!errorInfos.Any())
                {
                    return;
                }

                // Starts as DeviceType and only ever changes to DeviceBack. Once any DeviceBack
                // entry is seen, all collected numbers, including scene numbers, use the address
                // format.
                DeviceManageFunEnum deviceManageFun = DeviceManageFunEnum.DeviceType;

                foreach (KnxMessageModel<string> errorInfo in errorInfos)
                {
                    if (errorInfo != null)
                    {
                        // funMsg is overwritten by each entry, so the label of the last recognized
                        // command is the one shown.
                        switch (errorInfo.Cmd.StringToEnum<CmdEnum>())
                        {
                            case CmdEnum.DeviceManage:
                                funMsg = LangHelper.Lang("lang2023112902");
                                var deviceFun = errorInfo.Fun.StringToEnum<DeviceManageFunEnum>();
                                switch (deviceFun)
                                {
                                    case DeviceManageFunEnum.DeviceBack:
                                        deviceManageFun = deviceFun;
                                        var val = DeviceManageError(errorInfo.Data);
                                        items.Add(val);
                                        break;
                                    case DeviceManageFunEnum.AskEcgAdrMap:
                                    case DeviceManageFunEnum.SynDevBase:
                                        // These functions end processing at once with a fixed
                                        // message, and any numbers collected so far are discarded.
                                        Error($"{LangHelper.Lang("lang2023112503")}{LangHelper.Lang("lang2024011902")}");
                                        return;
                                }
                                break;
                            case CmdEnum.SceneManage:
                                funMsg = LangHelper.Lang("lang2023112509");
                                var sceneFun = errorInfo.Fun.StringToEnum<SceneManageFunEnum>();
                                switch (sceneFun)
                                {
                                    case SceneManageFunEnum.GlobalSceneControl:
                                    case SceneManageFunEnum.DeviceSceneConfig:
                                    case SceneManageFunEnum.AskDeviceSceneConfig:
                                    case SceneManageFunEnum.GlobalSceneConfig:
                                    case SceneManageFunEnum.AskGlobalSceneConfig:
                                    case SceneManageFunEnum.AskGlobalSceneKnxConfig:
                                    case SceneManageFunEnum.GlobalSceneKnxConfig:
                                    case SceneManageFunEnum.AskGlobalSceneKnxSeq:
                                    case SceneManageFunEnum.GlobalSceneKnxSeq:
                                        // A result of 0 means no scene number was found. continue
                                        // skips to the next entry in the foreach.
                                        var sceneNo = SceneManageError(errorInfo.Data);
                                        if (sceneNo == 0)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            items.Add(sceneNo);
                                        }

                                        break;
                                    case SceneManageFunEnum.KnxNo:
                                    case SceneManageFunEnum.AskKnxNo:
                                    case SceneManageFunEnum.FadeTime:
                                    case SceneManageFunEnum.AskFadeTime:
                                        // These scene functions also stop processing immediately
                                        // with their own fixed message.
                                        Error($"{LangHelper.Lang("lang2025073001")}{LangHelper.Lang("lang2024011902")}");
                                        return;
                                    case SceneManageFunEnum.ConfigValue:
                                    case SceneManageFunEnum.AskConfigValue:
                                        var pre = "val=";
                                        // Takes the text after "val=", passes it through
                                        // DataFrameSplit and base64-decodes the first piece. The
                                        // bytes form 10-byte records whose first byte is a 0-based
                                        // scene number, shown 1-based. For example, 20 bytes whose
                                        // record heads are 0 and 3 give scenes 1 and 4. Leftover
                                        // bytes short of a full record are ignored, and a missing
                                        // "val=" throws into the catch.
                                        byte[] values = Convert.FromBase64String(SplitHelper.DataFrameSplit(errorInfo.Data.Split(new string[] { pre }, StringSplitOptions.RemoveEmptyEntries)[1])[0]);
                                        int valueBuffLen = 10;
                                        var recordCount = values.Length / valueBuffLen;

                                        for (int i = 0; i < recordCount; i++)
                                        {
                                            var recordSceneNo = values.Skip(i * valueBuffLen).Take(valueBuffLen).ToArray()[0];
                                            items.Add(recordSceneNo + 1);
                                        }

                                        break;
                                    case SceneManageFunEnum.ConfigValueOrder:
                                    case SceneManageFunEnum.AskConfigValueOrder:
                                        var orderSceneNo = SceneManageError(errorInfo.Data);
                                        if (orderSceneNo != 0)
                                        {
                                            items.Add(orderSceneNo);
                                        }
                                        break;
                                }

                                break;
                            case CmdEnum.GroupManage:
                                funMsg = LangHelper.Lang("lang2025012004");
                                var groupFun = errorInfo.Fun.StringToEnum<GroupManageFunEnum>();
                                switch (groupFun)
                                {
                                    case GroupManageFunEnum.AskDeviceGroupConfig:
                                    case GroupManageFunEnum.DeviceGroupConfig:
                                        // Group errors reuse the "adr=" parser. A missing address
                                        // yields 0, which is still added, unlike the scene cases.
                                        var val = DeviceManageError(errorInfo.Data);
                                        items.Add(val);
                                        break;
                                }
                                break;
                            case CmdEnum.Test:
                                break;
                            case CmdEnum.Update:
                                break;
                        }
                    }
                }
                // Removes duplicates and keeps first-seen order; items and models are empty or
                // non-empty together.
                var models = items.GroupBy(x => x).Select(g => g.First()).ToList();
                if (items.Count == 0)
                {
                    // Reached when nothing was collected, e.g. only Test or Update entries, or
                    // scene entries without a number.
                    errorMsg = LangHelper.Lang("lang2024111402");
                }
                else
                {
                    if (deviceManageFun == DeviceManageFunEnum.DeviceBack)
                    {
                        string adrStr = "";
                        foreach (var item in models)
                        {
                            // Items 3, 3 and 5 give "A3,A5,", trailing comma included, which is
                            // passed into the localized format string.
                            adrStr += $"A{item},";
                        }
                        errorMsg = string.Format(LangHelper.Lang("lang2025082802"), adrStr);
                    }
                    else
                    {
                        // Gives the command label, the numbers joined by commas and a localized
                        // suffix, e.g. "label 1,4 suffix".
                        errorMsg = $"{funMsg} {string.Join(",", models)} {LangHelper.Lang("lang2024011902")}";
                    }
                }
                Error(errorMsg);
            }
            catch (Exception ex)
            {
                // Parse and index errors from any entry are shown as their raw exception message
                // in the dialog.
                Error(ex.Message);
            }

        }

        /// <summary>
        /// Reads the number after "scsno=". It ends at the first ',' or, if the text has no comma,
        /// at the first ';', and is returned plus one, so "x,scsno=2;y" gives 3. A missing marker
        /// returns 0, and so does a string that starts with the marker, because the empty leading
        /// piece is removed and the value lands at index 0. Non-numeric text throws.
        /// </summary>
        private static int SceneManageError(string data)
        {
            var pre = "scsno=";
            var datas = data.Split(new string[] { pre }, StringSplitOptions.RemoveEmptyEntries);
            if (datas.Length > 1)
            {
                var values = datas[1].Split(',');
                if (values.Length == 1)
                {
                    values = datas[1].Split(';');
                }
                return int.Parse(values[0]) + 1;
            }
            return 0;
        }


        /// <summary>
        /// Same parsing as SceneManageError but for "adr=", so "x,adr=5;y" gives 6. A missing
        /// marker or one at the very start returns 0.
        /// </summary>
        private static int DeviceManageError(string data)
        {
            var pre = "adr=";
            var datas = data.Split(new string[] { pre }, StringSplitOptions.RemoveEmptyEntries);
            if (datas.Length > 1)
            {
                var values = datas[1].Split(',');
                if (values.Length == 1)
                {
                    values = datas[1].Split(';');
                }
                return int.Parse(values[0]) + 1;
            }
            return 0;
        }
    }
}
