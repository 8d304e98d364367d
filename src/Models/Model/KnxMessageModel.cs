/*
 * Wraps one message on the KNX queues with its payload and send bookkeeping; RecQueue uses byte[]
 * payloads and SendQueue uses string ones. Status, TimeOut and Type are fields with defaults
 * Preparation, 5 and Send, and the rest start at 0 or null.
 */
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Models.Model
{
    public class KnxMessageModel<T>
    {
        /// <summary>
        /// 发送状态：-1准备发送  1等待回复 2成功 3失败
        /// </summary>
        public KnxSendStatusEnum Status = KnxSendStatusEnum.Preparation;

        public string Cmd { get; set; }

        public string Fun { get; set; }

        public T Data { get; set; }

        public int SendCount { get; set; }
        /// <summary>
        /// 重发次数
        /// </summary>
        public int RepeatCount { get; set; }

        /// <summary>
        /// 超时时间相关
        /// </summary>
        public int TimeOut = 5;

        /// <summary>
        /// 发送时间戳
        /// </summary>
        public long SendTimeStamp { get; set; }

        /// <summary>
        /// 如果下发数据是多条数据时，用来确定数据唯一性；如果单条数据时，这个值固定等于2
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        /// 发送状态
        /// </summary>
        public KnxCommTypeEnum Type = KnxCommTypeEnum.Send;
        /// <summary>
        /// 发送进度
        /// </summary>
        public int Schedule { get; set; }

        public int UniqueId { get; set; }

        /// <summary>
        /// Leaves out Cmd, Fun and Data, so log lines built from it carry no payload.
        /// </summary>
        public override string ToString()
        {
            return $"Status={Status}, SendCount={SendCount},SessionId={SessionId},Type={Type},Schedule={Schedule}";
        }
    }
}
