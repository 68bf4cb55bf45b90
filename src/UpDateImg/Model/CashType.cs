namespace UpdateImg.Model
{
    /// <summary>
    /// 资金流水类别: kind codes stored in zxjy_cashlog.updatetime.
    /// </summary>
    public class CashType
    {
        /// <summary>
        /// 后台充值. Cancel_Money writes its reversal as -11.
        /// </summary>
        public const int RECHARGE = 11;
    }
}
