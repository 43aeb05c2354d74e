using System;

namespace dorronor
{
    /// <summary>
    /// 下载项基类（WebRequestDownloadItem）
    /// </summary>
    public abstract class DownloadItem
    {
        /// <summary>
        /// 是否有请求正在进行
        /// </summary>
        protected bool m_isStartDownload = false;
        /// <summary>
        /// 加载成功回调
        /// </summary>
        protected Action downLoadFun;
        /// <summary>
        /// 加载失败回调
        /// </summary>
        protected Action downFailFun;
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public bool IsShowPro;
        /// <summary>
        /// 是否显示第二种进度条
        /// </summary>
        public bool IsShowProTwo;

        /// <summary>
        /// 当前加载进度 0-1
        /// </summary>
        public abstract float GetProcess();

        /// <summary>
        /// 全部下载完成
        /// </summary>
        public abstract void DownLoaded();

        /// <summary>
        /// 清理缓存
        /// </summary>
        public abstract void Clear();
    }
}
