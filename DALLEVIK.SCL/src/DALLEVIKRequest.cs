/*
 * Base class for request objects: it keeps session and sector references and a user tag. Two
 * requests are equal when getHandle returns the same pointer for both. In the base class, Cancel
 * reports false, RegisterWithSCL only calls AddToDictionary, and CheckForError does nothing;
 * derived request types override these.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DALLEVIK.SCL
{
    public class DALLEVIKRequest : DALLEVIKBaseObject, IEquatable<DALLEVIKRequest>
    {
        protected DALLEVIKSession m_session;
        protected DALLEVIKSector m_sector;

        #region User Tag
        /// <summary>
        /// Holds caller data only; nothing in this class reads it, and it is excluded from XML
        /// serialization and hidden from property grids.
        /// </summary>
        private Object m_tag = null;

        [Browsable(false)]
        [XmlIgnore]
        [Description("A place to store user data")]
        public Object Tag
        {
            set { this.m_tag = value; }
            get { return this.m_tag; }
        }
        #endregion

        public DALLEVIKRequest()
            : base()
        {
        }

        /// <summary>
        /// A null argument gives false; otherwise equality depends only on the handles, so two
        /// separate wrapper objects over one handle compare equal.
        /// </summary>
        virtual public Boolean Equals(DALLEVIKRequest p)
        {
            if (p != null)
            {
                IntPtr pHandle = getHandle();

                if (p.getHandle() == pHandle)
                {
                    return true; 
                }
            }

            return false;
        }
   
        /// <summary>
        /// The base version always returns false, whatever state the request is in.
        /// </summary>
        virtual public Boolean Cancel()
        {
            return false;
        }


        virtual protected void RegisterWithSCL()
        {
            AddToDictionary();
        }

        virtual protected unsafe void CheckForError()
        {
        }
    };
}
