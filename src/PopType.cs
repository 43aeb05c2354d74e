namespace dorronor
{
    /// <summary>
    /// 弹窗类型（PopTip.Show）
    /// </summary>
    public enum PopType
    {
        /// <summary>
        /// 只有关闭按钮
        /// </summary>
        POPTYPE_RIGTH_CLOSE,

        /// <summary>
        /// 确定和取消按钮
        /// </summary>
        POPTYPE_CONFIRM_CANCEL,

        /// <summary>
        /// 只有确定按钮
        /// </summary>
        POPTYPE_CONFIRM
    }
}
