/*
 * Parses the gateway's scene-management replies and passes the results on.
 * ReceiveSceneManageMessage first runs each frame through CommonMethod.IsReceiveAck, then picks a
 * parser by function code. Each parser splits the frame with SplitHelper into segments, parameter
 * groups and key=value pairs. Results leave in two ways: through static delegate fields that a
 * page assigns, or by writes into shared caches (a device's Scenes list from CommonCacheMethod,
 * and GlobalDataModel.GlobalSceneAttributes). The KNX-number and fade-time replies fill
 * GlobalSceneAttributes, and SceneValueToByte reads it back, so a packed scene record is only
 * reported after its scene has a KNX number.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using System;
using System.Linq;

namespace DaliGatewayConfiguration.Business.SceneManage
{
    public class ReceiveSceneManage : IReceiveSceneManage
    {
        /// <summary>
        /// 接收场景管理信息
        /// </summary>
        /// <param name="recStr"></param>
        public void ReceiveSceneManageMessage(string fun, string recStr)
        {
            // Each frame passed to this method gets the acknowledgement check, including frames
            // whose function code the switch below ignores.
            CommonMethod.IsReceiveAck(recStr);

            // The function code arrives as text. Codes not listed fall through to default and are
            // dropped without any parsing.
            switch (fun)
            {
                case "3": ReceiveDeviceScene(recStr); break;
                case "5": ReceiveGlobalScene(recStr); break;
                case "6": ReceiveAskGlobalSceneKnxConfig(recStr); break;
                case "8": ReceiveAskGlobalSceneKnxSeq(recStr); break;
                case "11": ReceiveAskKnxSceneNos(recStr); break;
                case "13": ReceiveAskSceneFadeTime(recStr); break;
                case "15": ReceiveAskSceneConfigValue(recStr); break;
                case "17": ReceiveAskSceneConfigValueOrder(recStr); break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 接收单灯场景第N个场景回应
        /// </summary>
        /// <param name="receive"></param>
        public static void ReceiveDeviceScene(string receive)
        {
            // chal and adr stay outside the model because they only locate the device in the
            // cache. They stay empty when the frame lacks them, and the lookup then uses empty
            // values.
            string chal = "";
            string adr = "";
            DeviceSceneModel smodel = new DeviceSceneModel();
            // Only segments that hold parameters are parsed. Inside them each key=value pair
            // updates the model in frame order, so a repeated key overwrites the earlier value.
            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var pmt = SplitHelper.ParameterSplit(item);
                    foreach (var v in pmt)
                    {
                        var subArray = SplitHelper.KeyValueSplit(v);
                        switch (subArray[0])
                        {
                            case "scsno": smodel.No = subArray[1]; break;
                            case "chal": chal = subArray[1]; break;
                            // enb is the only value parsed with int.Parse here, so non-numeric
                            // text throws and the whole frame is lost. The other keys are stored
                            // as text.
                            case "enb": smodel.IsEnabled = int.Parse(subArray[1]); break;
                            case "bt": smodel.Brightness = subArray[1]; break;
                            case "ct": smodel.ColourTemperature = subArray[1];
                                int ct = 0;
                                if (int.TryParse(subArray[1], out ct))
                                {
                                    // Rounds to the nearest hundred, with halves rounding up: 2749
                                    // gives 27.49, then 27, then 2700; 2750 gives 27.5, then 28,
                                    // then 2800. Text that doesn't parse keeps the raw value
                                    // assigned just above.
                                    int roundedColourTemperature = (int)(Math.Round(ct / 100.0, MidpointRounding.AwayFromZero)) * 100; //处理前端使用CT DIMMING，没有100倍
                                    smodel.ColourTemperature = roundedColourTemperature.ToString();
                                }
                                    break;
                            // The value is split on '|' and fields 1 to 3 are taken, so the text
                            // starts with a separator: "|255|128|0" gives R=255, G=128, B=0. Fewer
                            // fields throw IndexOutOfRangeException.
                            case "rgb": smodel.ColourR = subArray[1].Split('|')[1];
                                smodel.ColourG = subArray[1].Split('|')[2];
                                smodel.ColourB = subArray[1].Split('|')[3];
                                break;
                            case "rgbw":
                                smodel.ColourR = subArray[1].Split('|')[1];
                                smodel.ColourG = subArray[1].Split('|')[2];
                                smodel.ColourB = subArray[1].Split('|')[3];
                                smodel.ColourW = subArray[1].Split('|')[4];
                                break;
                            // xy uses the same leading-separator layout and takes fields 1 and 2
                            // as X and Y.
                            case "xy":
                                smodel.ColourX = subArray[1].Split('|')[1];
                                smodel.ColourY = subArray[1].Split('|')[2];
                                break;
                            case "adr": adr = subArray[1]; break;
                        }
                    }
                }
            }

            // The raw frame goes to the subscriber before the cache update, and it goes even when
            // no cached device matches the channel and address.
            if (delegateDeviceScene != null)
            {
                delegateDeviceScene(receive);
            }
            // The device is looked up by channel and address. If there is no match, the parsed
            // scene is dropped after the delegate has already seen the frame.
            var adm = CommonCacheMethod.DeviceInfo(chal, adr);
            if (adm == null) return;

            // Works as a replace by scene number: only the first entry with the same No is
            // removed, and the new model is appended at the end. The list order therefore follows
            // arrival order, not scene number.
            var item1 = adm.Scenes.Where(f => f.No == smodel.No).FirstOrDefault();
            if (item1 == null)
            {
                adm.Scenes.Add(smodel);
            }
            else
            {
                adm.Scenes.Remove(item1);
                adm.Scenes.Add(smodel);
            }
        }

        /// <summary>
        /// Receives the raw text of each device-scene reply. The field is a single static delegate,
        /// so assigning it replaces any earlier subscriber.
        /// </summary>
        public delegate void DelegateReceiveDeviceScene(string value);
        public static DelegateReceiveDeviceScene delegateDeviceScene;

        /// <summary>
        /// 接收全局场景属性
        /// </summary>
        /// <param name="receive"></param>
        public static void ReceiveGlobalScene(string receive)
        {
            // ct and colour default to "N/A", which the scene page treats as no value. The other
            // fields default to empty text.
            string chal = "";
            string scsno = "";
            string ksno = "";
            string nub = "";
            string type = "";
            string enb = "";
            string bt = "";
            string ct = "N/A";
            string colour = "N/A";
            string ft = "";
            string kb = "";
            string kct = "";
            string kc = "";
            string pst = "";

            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                // pst is read from the top-level segment before the parameter check, so it is
                // found even in a segment that holds no parameter group.
                var arr = SplitHelper.KeyValueSplit(item);
                if (arr[0] == "pst")
                    pst = arr[1];
                if (SplitHelper.ParameterContains(item))
                {
                    var pmt = SplitHelper.ParameterSplit(item);
                    foreach (var v in pmt)
                    {
                        var subArray = SplitHelper.KeyValueSplit(v);

                        switch (subArray[0])
                        {
                            case "scsno": scsno = subArray[1]; break;
                            case "ksno": ksno = subArray[1]; break;
                            case "chal": chal = subArray[1]; break;
                            case "nub": nub = subArray[1]; break;
                            case "type": type = subArray[1]; break;
                            case "enb": enb = subArray[1]; break;
                            case "ft": ft = subArray[1]; break;
                            case "bt": bt = subArray[1]; break;
                            case "ct": ct = subArray[1]; break;
                            // rgb, rgbw and xy all land in one colour string. The receiver tells
                            // them apart by how many '|' fields the text splits into.
                            case "rgb": colour = subArray[1]; break;
                            case "rgbw": colour = subArray[1]; break;
                            case "xy": colour = subArray[1]; break;
                            case "kb": kb = subArray[1]; break;
                            case "kct": kct = subArray[1]; break;
                            case "kc": kc = subArray[1]; break;
                        }
                    }
                }
            }
            // Frames without a channel are not forwarded, even when other fields were parsed.
            if (delegateGlobalScene != null && !string.IsNullOrEmpty(chal))
            {
                delegateGlobalScene(scsno, ksno, chal, nub, type, enb, bt, ct, colour, ft, kb, kct, kc, pst);
            }
        }

        /// <summary>
        /// Every field is passed as text in the order shown. SceneValueToByte reuses this same
        /// delegate and puts its own values into these slots.
        /// </summary>
        public delegate void DelegateReceiveGlobalScene(string scsno, string ksno, string chal, string nub, string type, string enb, string bt, string ct, string colour, string ft, string kb, string kct, string kc,string pst);
        public static DelegateReceiveGlobalScene delegateGlobalScene;

        /// <summary>
        /// 接收全局场景配置的DALI和KNX通道号
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveAskGlobalSceneKnxConfig(string receive)
        {
            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var pmt = SplitHelper.ParameterSplit(item);
                    foreach (var v in pmt)
                    {
                        var subArray = SplitHelper.KeyValueSplit(v);
                        switch (subArray[0])
                        {
                            case "chal": var chal = subArray[1]; break;
                            case "scsno": var scsno = subArray[1]; break;
                            case "ecg": var ecg = subArray[1]; break;
                            case "grps": var grps = subArray[1]; break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 接收全局场景KNX场景顺序
        /// </summary>
        /// <param name="receive"></param>
        string devno = "";
        /// <summary>
        /// devno is an instance field, not a local, so device numbers from several frames build up
        /// across calls. If nub "0" was read earlier in the same frame, the text is reset before it
        /// is appended. Example: a frame with nub=0 and devno=|1|2 gives "|1|2", then a frame with
        /// nub=1 and devno=|3 gives "|1|2|3".
        /// </summary>
        private void ReceiveAskGlobalSceneKnxSeq(string receive)
        {
            string scsno = "";
            string chal = "";
            string nub = "";
            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var pmt = SplitHelper.ParameterSplit(item);
                    foreach (var v in pmt)
                    {
                        var subArray = SplitHelper.KeyValueSplit(v);
                        switch (subArray[0])
                        {
                            case "chal": chal = subArray[1]; break;
                            case "scsno": scsno = subArray[1]; break;
                            case "devno":
                                if (nub == "0")
                                    devno = "";
                                devno += subArray[1];
                                break;
                            case "nub": nub = subArray[1]; break;
                        }
                    }
                }
            }

            // Only a frame whose nub is "1" reports, and it reports the accumulated devno. The
            // field is not cleared here, so it only starts again when a later frame carries nub
            // "0".
            if (globalSceneKnxSeq != null && nub == "1")
            {
                LogUtil.Info("【KNX顺序】" + devno);
                globalSceneKnxSeq(chal, scsno, devno);
            }
        }

        public delegate void DelegateGlobalSceneKnxSeq(string chal, string scsno, string devno);
        public static DelegateGlobalSceneKnxSeq globalSceneKnxSeq;

        /// <summary>
        /// 获取场景对应的KNX号
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveAskKnxSceneNos(string receive)
        {
            string chal = "";

            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var parameters = SplitHelper.ParameterSplit(item);
                    foreach (var v in parameters)
                    {
                        var keyValueItem = SplitHelper.KeyValueSplit(v);
                        switch (keyValueItem[0])
                        {
                            case "chal": chal = keyValueItem[1]; break;
                            case "nos":

                                // Scene i takes element i+1, so the list is read as having an
                                // empty first element before the leading separator, the same
                                // layout the page builds with "|" + string.Join("|", ...).
                                var nosArray = SplitHelper.ArraySplit(keyValueItem[1]);

                                for (int i = 0; i < nosArray.Length; i++)
                                {
                                    // Only scenes already in GlobalSceneAttributes are updated;
                                    // none are added here. Each match also takes the channel read
                                    // so far in this frame.
                                    var model = GlobalDataModel.GlobalSceneAttributes.FirstOrDefault(f => f.SceneNo == i);
                                    if (model != null)
                                    {
                                        model.Channel = chal;
                                        model.KnxsceneNo = nosArray[i+1];
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取场景渐变时间
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveAskSceneFadeTime(string receive)
        {
            string chal = "";

            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var parameters = SplitHelper.ParameterSplit(item);
                    foreach (var v in parameters)
                    {
                        var keyValueItem = SplitHelper.KeyValueSplit(v);
                        switch (keyValueItem[0])
                        {
                            case "chal": chal = keyValueItem[1]; break;
                            case "ts":

                                var tsArray = SplitHelper.ArraySplit(keyValueItem[1]);

                                for (int i = 0; i < tsArray.Length; i++)
                                {
                                    var model = GlobalDataModel.GlobalSceneAttributes.FirstOrDefault(f => f.SceneNo == i);
                                    if (model != null)
                                    {
                                        model.Channel = chal;
                                        // Same layout as the KNX numbers: scene i takes element
                                        // i+1 of the fade-time list, and only existing entries are
                                        // updated.
                                        model.GradualChangeTime = tsArray[i + 1];
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 接收当前场景配置值
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveAskSceneConfigValue(string receive)
        {
            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                // Segments are picked by containing "val" anywhere in their text. The other
                // parsers use the parameter check instead.
                if (item.Contains("val"))
                {
                    var parameters = SplitHelper.ParameterSplit(item);
                    foreach (var v in parameters)
                    {
                        // Splitting on "val=" leaves the base64 payload in the second part. A pair
                        // without that key, or with it more than once, gives a different part
                        // count and is skipped.
                        var vals = v.Split(new string[] { "val=" }, StringSplitOptions.None);
                        if (vals.Length == 2)
                        {
                            SceneValueToByte(vals[1]);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// 接收当前场景配置值顺序
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveAskSceneConfigValueOrder(string receive)
        {
            var array = SplitHelper.DataFrameSplit(receive);

            foreach (var item in array)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var parameters = SplitHelper.ParameterSplit(item);
                    foreach (var v in parameters)
                    {
                        var keyValueItem = SplitHelper.KeyValueSplit(v);
                        switch (keyValueItem[0])
                        {
                            case "chal": var chal = keyValueItem[1]; break;
                            case "sno": var sno = keyValueItem[1]; break;
                            case "dno":
                                var vals = v.Split(new string[] { "dno=" }, StringSplitOptions.None);
                                if (vals.Length == 2)
                                {
                                    var resultBytes = Convert.FromBase64String(vals[1]);
                                }
                                break;
                        }
                    }
                }
            }

        }

        #region SceneValueToByte
        /// <summary>
        /// The decoded data is a sequence of 10-byte records. Byte 0 is the scene number. Byte 1
        /// holds the flags: bit 0 is the channel (0 or 1), bit 1 is kb, bit 2 is kct and bit 3 is kc.
        /// Byte 2 is nub, byte 3 the brightness, bytes 4 to 8 hold colour data and byte 9 is the
        /// type, as Scene.SceneValueToByte writes them. Only enabled entries are stored.
        /// </summary>
        private void SceneValueToByte(string base64String)
        {
            // Convert.FromBase64String throws FormatException on malformed text, and that
            // exception leaves this method.
            byte[] resultBytes = Convert.FromBase64String(base64String);
            int splitBlock = 10;

            //解析字节数组
            int quantity = resultBytes.Length / splitBlock;

            // Integer division drops a trailing partial record: 25 bytes give two records, and the
            // last 5 bytes are ignored.
            for (int i = 0; i < quantity; i++)
            {
                byte[] record = resultBytes.Skip(i * splitBlock).Take(splitBlock).ToArray();

                int scsno = record[0];

                int enb = GetBit(record[1], 0);
                int kb = GetBit(record[1], 1);
                int kct = GetBit(record[1], 2);
                int kc = GetBit(record[1], 3);

                // nub is the combined 1-based device number. Values up to
                // DcaConfiguration.EcgNumber are single units and higher values are groups; it is
                // split back into the two kinds further down.
                int nub = record[2];
                int fadetime = record[3];
                int type = record[9];

                //场景颜色温度
                byte[] arrCT = record.Skip(4).Take(2).ToArray();
                // The colour temperature is read big-endian from bytes 4 and 5, and only for CW
                // records: 0x0A, 0x8C gives 2700. For other types ct stays 0, and 0 is forwarded
                // as empty text.
                int ct = 0;

                if (type == EnumExtensions.ToInt(UniqueTypeEnum.CW)) //Tunable twhite
                {
                    ct = arrCT[0] << 8 | arrCT[1];
                }


                //场景颜色值
                string colour = "";
                if (type == EnumExtensions.ToInt(UniqueTypeEnum.RGB)) //RGB
                {
                    // RGB and RGBW values start with '|' so that they match the text layout of the
                    // rgb and rgbw frames that the page splits on '|'.
                    colour = $"|{record[4]}|{record[5]}|{record[6]}";
                }
                if (type == EnumExtensions.ToInt(UniqueTypeEnum.RGBW)) //RGBW
                {
                    colour = $"|{record[4]}|{record[5]}|{record[6]}|{record[7]}";
                }
                if (type == EnumExtensions.ToInt(UniqueTypeEnum.XY)) //XYZ
                {
                    byte[] arr_x = record.Skip(4).Take(2).ToArray();
                    byte[] arr_y = record.Skip(6).Take(2).ToArray();

                    // X and Y are big-endian 16-bit values divided by
                    // DcaConfiguration.XyConvertValue. This reverses the scaling the page applies
                    // when it packs a record.
                    double x = arr_x[0] << 8 | arr_x[1];
                    double y = arr_y[0] << 8 | arr_y[1];

                    colour = $"|{x / DcaConfiguration.XyConvertValue}|{y / DcaConfiguration.XyConvertValue}";


                }

                // Nothing is cached on this path. A record only has an effect when a global-scene
                // subscriber is set.
                if (delegateGlobalScene != null)
                {
                    var model = GlobalDataModel.GlobalSceneAttributes.FirstOrDefault(f => f.SceneNo == scsno);

                    int ecgnub = 0;
                    string grpbit = "0";
                    // With E as EcgNumber: nub 1 gives single unit 0, nub E gives unit E-1, and
                    // nub E+1 gives group 0. This undoes the numbering the page writes into byte
                    // 2.
                    if (nub > DcaConfiguration.EcgNumber) //当场景DALI通道号大于64为分组
                    {
                        grpbit = "1";
                        ecgnub = nub - DcaConfiguration.EcgNumber - 1;
                    }
                    else
                    {
                        ecgnub = nub - 1;
                        grpbit = "0";
                    }

                    // A record is forwarded only when its scene is in GlobalSceneAttributes with a
                    // KNX number; other records are dropped without notice. The KNX-number reply
                    // therefore has to be handled first.
                    if (model != null && !string.IsNullOrEmpty(model.KnxsceneNo))
                    {
                    var pst = "1";

                    // Arguments are matched to the delegate by position. The inline labels name
                    // the slot each argument fills: the flag bit 0 is the channel and byte 3 the
                    // brightness. pst is always "1" here.
                    delegateGlobalScene(
                      scsno.ToString(),//scsno
                      model.KnxsceneNo, //ksno
                      enb.ToString(), //chal
                      ecgnub.ToString(),//nub
                      grpbit, //type灯组
                      "1", //enb
                      fadetime.ToString(),//bt
                      ct == 0 ? "" : ct.ToString(), //ct
                      colour, //colour
                      model.GradualChangeTime, //ft
                      kb.ToString(), //kb
                      kct.ToString(), //kct
                      kc.ToString(),//kc
                       pst
                    );
                    }
                }
            }

        }

        /// <summary>
        /// Returns the chosen bit as 0 or 1 by shifting it down to position 0 and masking. For
        /// value 0b1010, position 1 gives 1 and position 0 gives 0.
        /// </summary>
        private int GetBit(byte value, int bitPosition)
        {
            if (bitPosition < 0 || bitPosition > 7)
                return 0; // 如果指定位置不是0-7之间的值，则返回0

            return (value >> bitPosition) & 1;
        }
        #endregion
    }
}
