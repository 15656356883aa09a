/*
 * Base for the dispose pattern: subclasses override the two release hooks, Dispose() runs both and
 * cancels finalization, while the finalizer runs only the unmanaged hook.
 */
namespace GameCore
{
    public class DisponseObj: System.IDisposable
    {
        #region IDisposable Support
        private bool m_disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// 释放重要的对象
        /// </summary>
        protected virtual void ManagedObjectRelease() { }

        /// <summary>
        /// 释放非重要的对象
        /// </summary>
        protected virtual void UnmanagedObjectsRelease() { }

        /// <summary>
        /// 自动调用
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // The flag turns a second Dispose, or a finalizer run after Dispose, into a no-op.
            if (!m_disposedValue)
            {
                // Managed release is skipped on the finalizer path, where referenced objects may
                // already be finalized.
                if (disposing)
                {
                    ManagedObjectRelease();
                }

                UnmanagedObjectsRelease();
                m_disposedValue = true;
            }
        }

        ~DisponseObj()
        {
            // 不要更改此代码。  请将清理除非代码放入以上 Dispose(bool disposing)。
            Dispose(false);
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 不要更改此代码。  请将清理除非代码放入以上 Dispose(bool disposing)。
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
