/*
 * Keeps one process-wide application object and an optional protocol buffer in static fields.
 * Create fills these fields and Destroy releases them. Constructing a builder calls Create, and
 * disposing any builder calls Destroy, so every instance shares and releases the same objects. The
 * static getters return null before Create or after Destroy.
 */
using System;
using DALLEVIK.SCL.ProtocolAnalyzer;

namespace DALLEVIK.SCL
{
    public sealed class DALLEVIKApplicationBuilder : IDisposable
    {
        private static DALLEVIKApplication g_pAppl = null;
        private static ProtocolBuffer g_pProtocolBuffer = null;
        public DALLEVIKApplicationBuilder(bool bUseProtocolBuffer)
        {
            Create(bUseProtocolBuffer);
        }
        public DALLEVIKApplicationBuilder()
        {
            Create(true);
        }
        private void DALLEVIKApplicationBuilder_Protected()
        {
            Destroy();
        }
        public static DALLEVIKApplication getAppl()
        {
            return g_pAppl;
        }
        public static ProtocolBuffer getProtocolBuffer()
        {
            return g_pProtocolBuffer;
        }
        public static void Create(bool bUseProtocolBuffer)
        {
            bool bTrue = true;
            g_pAppl = new DALLEVIKApplication();
            // When false, the buffer field keeps whatever it already held, which is null at start
            // or after Destroy.
            if (bUseProtocolBuffer == bTrue)
            {
                g_pProtocolBuffer = new ProtocolBuffer(10000);
            }
        }
        public static void Destroy()
        {
            if (g_pAppl != null)
            {
                g_pAppl.Dispose();
            }
            if (g_pProtocolBuffer != null)
            {
                g_pProtocolBuffer.Dispose();
            }
            // The fields are cleared after disposal, so later getters return null and a repeated
            // Destroy skips both Dispose calls.
            g_pAppl = null;
            g_pProtocolBuffer = null;
        }
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
