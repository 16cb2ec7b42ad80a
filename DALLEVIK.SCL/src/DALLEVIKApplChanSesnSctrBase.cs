/*
 * Keeps the configuration that derived objects share, namely an id, protocol, gender type,
 * log-display flag, a user tag and a simulation database XML string, and exposes most of it as
 * properties with designer attributes. Derived classes supply GetDefaultType and
 * GetDefaultProtocol. CopyConfigFrom goes through the virtual CopyConfig, so a derived class can
 * copy its own settings as well.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DALLEVIK.SCL
{
    public abstract class DALLEVIKApplChanSesnSctrBase : DALLEVIKBaseObject
    {
        protected object _tag;
        protected uint m_id;
        protected uint m_tempChanID;
        protected uint m_tempSesnID;
        /// <summary>
        /// Set to an empty string in the constructor rather than left null, and CopyConfig does not
        /// copy it.
        /// </summary>
        protected String m_simDataBaseXml;
        protected bool m_logDisplay;
        protected DALLEVIK_PROTOCOL m_protocol;
        protected DALLEVIK_CHANNEL_OR_SESSION_TYPE m_genderType;

        //Abstract Functions below

        public abstract DALLEVIK_CHANNEL_OR_SESSION_TYPE GetDefaultType();

        public abstract DALLEVIK_PROTOCOL GetDefaultProtocol();

        /// <summary>
        /// Runs after the base constructor has issued a handle. It does not call GetDefaultType or
        /// GetDefaultProtocol, so m_protocol and m_genderType hold their enums' zero values until
        /// something sets them.
        /// </summary>
        public DALLEVIKApplChanSesnSctrBase()
        {
            bool constructed = false;
            try
            {
                m_simDataBaseXml = "";
                m_id = 0;
                m_tempChanID = 0;
                m_tempSesnID = 0;
                m_logDisplay = true;
                // constructed stays false only if an assignment above threw; the finally then removes
                // this handle from the lookup dictionary before the exception propagates.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public void CopyConfigFrom(DALLEVIKApplChanSesnSctrBase srcObject)
        {
            this.CopyConfig(srcObject);
        }

        /// <summary>
        /// ReadOnly only blocks editing in a property grid; the setter still assigns in code.
        /// </summary>
        [ReadOnly(true)]
        [Category("Configuration Settings")]
        [Description("Protocol for this object")]
        public virtual DALLEVIK_PROTOCOL Protocol
        {
            get { return m_protocol; }
            set { m_protocol = value; }
        }

        [ReadOnly(true), Category("Configuration Settings"), Description("Gender for this object (i.e. master, slave, unknown etc...)")]
        public virtual DALLEVIK_CHANNEL_OR_SESSION_TYPE GenderType
        {
            get { return m_genderType; }
            set { m_genderType = value; }
        }

        /// <summary>
        /// Hidden from property grids and skipped by XML serialization, and CopyConfig does not
        /// copy it.
        /// </summary>
        [Category("Configuration Settings"), Browsable(false), XmlIgnoreAttribute(), Description("A place to store user data")]
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        [Category("Configuration Settings"), Description("The id of this object."), ReadOnly(true)]
        public virtual UInt32 Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        [Category("Configuration Settings"), Description("Log Display setting, true means display."), XmlIgnoreAttribute(), Browsable(false)]
        public bool LogDisplay
        {
            get
            {
                return this.m_logDisplay;
            }
            set
            {
                this.m_logDisplay = value;
            }
        }

        /// <summary>
        /// Copies only the id, log display, protocol and gender type; the tag, the two temporary
        /// ids and the simulation XML keep this object's own values. An override that skips the
        /// base call loses these four.
        /// </summary>
        protected virtual void CopyConfig(DALLEVIKApplChanSesnSctrBase srcOb)
        {
            m_id = srcOb.m_id;
            m_logDisplay = srcOb.m_logDisplay;
            m_protocol = srcOb.m_protocol;
            m_genderType = srcOb.m_genderType;
        }
    }
}
