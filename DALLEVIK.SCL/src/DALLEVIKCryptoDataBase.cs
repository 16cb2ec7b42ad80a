/*
 * Keeps the secure-authentication settings for one database: the known users, the outstation and
 * authority key values, and the allowed key-change methods. Users live in an array that is
 * replaced with a new one rather than resized. Lookups scan it in order and return the first match
 * by name, number or handle. The *Rcvd methods apply incoming add, change and delete requests
 * through those same lookup, add and remove methods. New users take numbers from a counter that
 * every instance shares; the remaining members are plain property accessors over the fields.
 */
namespace DALLEVIK.SCL
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;

    public class DALLEVIKCryptoDataBase : DALLEVIKBaseObject
    {
        protected DALLEVIKSession m_managedSession;
        /// <summary>
        /// Users in insertion order; null until the first add or assignment, and each add or remove
        /// swaps in a new array of the new length.
        /// </summary>
        protected DALLEVIKAuthUser[] m_authUsers;
        protected string m_authOSName;
        protected string m_authOSAsymPubKey;
        protected string m_authOSAsymPrvKey;
        protected byte[] m_authoritySymCertKey;
        protected string m_authorityAsymPubKey;
        protected string m_authorityAsymPrvKey;
        /// <summary>
        /// Key-change methods this database accepts; the parameterless and session constructors
        /// seed it with eight defaults.
        /// </summary>
        protected System.Collections.Generic.List<TMWAUTH_KEYCHANGE_METHOD> m_authKeyChangeMethods;
        /// <summary>
        /// Static, so all instances draw from one counter; it starts at 10, and the ushort cast in
        /// the allocators wraps it from 65535 back to 0.
        /// </summary>
        private static ushort m_authNextUserNumber = 10;

        /// <summary>
        /// Copies references, not contents: the user array, symmetric key bytes and key-change list
        /// are the same objects as in src. An in-place change to any of them, such as the shifting
        /// done by AuthUserRemove, shows in both objects until one side replaces its array.
        /// </summary>
        public DALLEVIKCryptoDataBase(DALLEVIKCryptoDataBase src)
        {
            try
            {
                m_managedSession = src.m_managedSession;
                m_authUsers = src.m_authUsers;
                m_authOSName = src.m_authOSName;
                m_authoritySymCertKey = src.m_authoritySymCertKey;
                m_authorityAsymPrvKey = src.m_authorityAsymPrvKey;
                m_authorityAsymPubKey = src.m_authorityAsymPubKey;
                m_authOSAsymPubKey = src.m_authOSAsymPubKey;
                m_authOSAsymPrvKey = src.m_authOSAsymPrvKey;
                m_authKeyChangeMethods = src.m_authKeyChangeMethods;
            }
            catch
            {
                // On any exception the partly built object is disposed and the same exception is
                // rethrown with its original stack.
                this.Dispose(true);
                throw;
            }
        }

        public DALLEVIKCryptoDataBase(DALLEVIKSession sesn, DALLEVIKSector sctr)
        {
            try
            {
                // Starts with no users and no symmetric key, while the key and name strings start
                // empty rather than null.
                m_authUsers = null;
                m_authoritySymCertKey = null;
                m_authOSAsymPubKey = "";
                m_authOSAsymPrvKey = "";
                m_authOSName = "";
                m_authorityAsymPubKey = "";
                m_authorityAsymPrvKey = "";
                m_authKeyChangeMethods = new System.Collections.Generic.List<TMWAUTH_KEYCHANGE_METHOD>();
                // Default order is three symmetric methods, then five asymmetric ones; readers of
                // AuthKeyChangeMethods see this order.
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.SYM_AES128_SHA1);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.SYM_AES256_SHA256);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.SYM_AES256_GMAC);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA1024_SHA1);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA2048_SHA256);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA3072_SHA256);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA2048_GMAC);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA3072_GMAC);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        public DALLEVIKCryptoDataBase()
        {
            try
            {
                // Same defaults as the session constructor, so both ways of building a fresh
                // object start from the same state.
                m_authUsers = null;
                m_authoritySymCertKey = null;
                m_authOSAsymPubKey = "";
                m_authOSAsymPrvKey = "";
                m_authOSName = "";
                m_authorityAsymPubKey = "";
                m_authorityAsymPrvKey = "";
                m_authKeyChangeMethods = new System.Collections.Generic.List<TMWAUTH_KEYCHANGE_METHOD>();
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.SYM_AES128_SHA1);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.SYM_AES256_SHA256);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.SYM_AES256_GMAC);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA1024_SHA1);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA2048_SHA256);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA3072_SHA256);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA2048_GMAC);
                m_authKeyChangeMethods.Add(TMWAUTH_KEYCHANGE_METHOD.ASYM_RSA3072_GMAC);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Linear scan that returns the first user whose name is ordinally equal to userName, or
        /// null; a later user with the same name is never reached.
        /// </summary>
        public DALLEVIKAuthUser GetAuthUser(string userName)
        {
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                DALLEVIKAuthUser user = m_authUsers[i];
                if (user.UserName == userName)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan by user number; the number allocators below call it to test whether a number
        /// is taken.
        /// </summary>
        public DALLEVIKAuthUser GetAuthUser(ushort userNumber)
        {
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                DALLEVIKAuthUser user = m_authUsers[i];
                if (user.UserNumber == userNumber)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares UserNameDbHandle with handle.ToInt32(); in a 64-bit process ToInt32 throws
        /// OverflowException for a value outside the int range.
        /// </summary>
        public DALLEVIKAuthUser GetAuthUserByHandle(IntPtr userNameDbHandle)
        {
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                DALLEVIKAuthUser user = m_authUsers[i];
                if (user.UserNameDbHandle == userNameDbHandle.ToInt32())
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Grows the array by one slot on each add and appends at the end, so users keep their
        /// insertion order. The new slot holds a copy made by the DALLEVIKAuthUser copy
        /// constructor, not the object passed in. Returns that copy's UserNameDbHandle as an
        /// IntPtr.
        /// </summary>
        public virtual IntPtr AuthUserAdd(DALLEVIKAuthUser user)
        {
            // length stays 1 when there is no array yet; otherwise it is the old length plus one.
            // For example, 3 users give a 4-slot array with the new copy at index 3.
            int length = 1;
            DALLEVIKAuthUser[] oldUsers = null;
            DALLEVIKAuthUser[] usersArray = m_authUsers;
            if (usersArray != null)
            {
                length = usersArray.Length + 1;
                oldUsers = m_authUsers;
            }
            m_authUsers = new DALLEVIKAuthUser[length];
            if (oldUsers != null)
            {
                oldUsers.CopyTo(m_authUsers, 0);
            }
            DALLEVIKAuthUser user2 = new DALLEVIKAuthUser(user);
            m_authUsers[length - 1] = user2;
            // The handle is read from the stored copy, so it is the value later handle lookups
            // compare against.
            return new IntPtr(user2.UserNameDbHandle);
        }

        /// <summary>
        /// The bool is marshalled as a single byte. Overwrites the number of the first user with
        /// this handle in place and returns false when none matches; it doesn't check whether
        /// another user already has newUserNumber.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool AuthSetUserNumber(IntPtr userNameDbHandle, ushort newUserNumber)
        {
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                DALLEVIKAuthUser user = m_authUsers[i];
                if (user.UserNameDbHandle == userNameDbHandle.ToInt32())
                {
                    user.UserNumber = newUserNumber;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the first user with the same name by the passed object itself, with no copy,
        /// and writes the old user number onto it. For example, a stored user numbered 10, replaced
        /// by an object numbered 0, ends up numbered 10. Returns the new object's handle, or a zero
        /// IntPtr when the array is null or no name matches; it never adds a user.
        /// </summary>
        public virtual IntPtr AuthUserSet(DALLEVIKAuthUser user)
        {
            DALLEVIKAuthUser[] usersArray = m_authUsers;
            if (usersArray != null)
            {
                for (int i = 0; i < usersArray.Length; i++)
                {
                    if (m_authUsers[i].UserName == user.UserName)
                    {
                        ushort userNumber = m_authUsers[i].UserNumber;
                        m_authUsers[i] = user;
                        m_authUsers[i].UserNumber = userNumber;
                        return new IntPtr(user.UserNameDbHandle);
                    }
                }
            }
            return new IntPtr(0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AuthUserRemove(DALLEVIKAuthUser user)
        {
            DALLEVIKAuthUser[] usersArray = m_authUsers;
            if (usersArray != null)
            {
                int i;
                for (i = 0; i < usersArray.Length; i++)
                {
                    if (usersArray[i].UserName == user.UserName)
                    {
                        break;
                    }
                }
                if (i == usersArray.Length)
                {
                    return false;
                }
                // Shifts later entries left inside the current array: for example, [A,B,C] with B
                // removed becomes [A,C,C]. Removing the last entry skips the shift.
                if (i < (usersArray.Length - 1))
                {
                    while (i < (usersArray.Length - 1))
                    {
                        usersArray[i] = usersArray[i + 1];
                        i++;
                    }
                }
                // The new array is one shorter and takes the leading entries, so [A,C,C] becomes
                // [A,C]. Removing the only user leaves an empty array rather than null.
                m_authUsers = new DALLEVIKAuthUser[usersArray.Length - 1];
                for (int j = 0; j < m_authUsers.Length; j++)
                {
                    m_authUsers[j] = usersArray[j];
                }
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool AuthGetChangeUserData(IntPtr userDbHandle, ref uint statusChangeSequenceNumber, ref byte keyChangeMethod, ref ushort userRole, ref ushort userRoleExpiryInterval)
        {
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                DALLEVIKAuthUser user = m_authUsers[i];
                if (user.UserNameDbHandle == userDbHandle.ToInt32())
                {
                    statusChangeSequenceNumber = user.SequenceNumber;
                    keyChangeMethod = (byte)user.KeyChangeMethod;
                    userRole = (ushort)user.UserRole;
                    userRoleExpiryInterval = user.UserRoleExpiryInterval;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses a record laid out as one operation byte followed by certDataLength-1 bytes of
        /// ANSI user name; for example, length 6 gives the operation plus a 5-character name.
        /// Returns the number of the user that was found, updated, removed or created. Returns 0
        /// for null or empty data, or when the name is unknown and the operation isn't ADD.
        /// </summary>
        internal unsafe ushort AuthUserCertificateRcvd(TMWAUTH_KEYCHANGE_METHOD keyChangeMethod, byte certType, byte* pCertData, ushort certDataLength)
        {
            ushort authNextUserNumber = 0;
            // Returning here before anything is read also keeps certDataLength - 1 below from
            // wrapping.
            if (pCertData == null || certDataLength < 1)
            {
                return authNextUserNumber;
            }
            TMWAUTH_OPERATION operation = (TMWAUTH_OPERATION)pCertData[0];
            string userName = Marshal.PtrToStringAnsi(new IntPtr((void*)(pCertData + 1)), (int)(ushort)(certDataLength - 1));
            DALLEVIKAuthUser existingUser = null;
            // Only the first user with the name is considered.
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                if (m_authUsers[i].UserName == userName)
                {
                    existingUser = m_authUsers[i];
                    break;
                }
            }
            if (existingUser != null)
            {
                // The number is captured before a DELETE removes the user, so a delete still
                // returns the removed user's number.
                authNextUserNumber = existingUser.UserNumber;
                if (operation == TMWAUTH_OPERATION.ADD || operation == TMWAUTH_OPERATION.CHANGE)
                {
                    // Add or change of a known user keeps its number and resets it to the
                    // single-user role with expiry interval 100, along with the new key-change
                    // method.
                    existingUser.UserRole = TMWAUTH_USERROLE.SINGLEUSER;
                    existingUser.UserRoleExpiryInterval = 100;
                    existingUser.KeyChangeMethod = keyChangeMethod;
                }
                else if (operation == TMWAUTH_OPERATION.DELETE)
                {
                    this.AuthUserRemove(existingUser);
                }
            }
            else if (operation == TMWAUTH_OPERATION.ADD)
            {
                DALLEVIKAuthUser newUser = new DALLEVIKAuthUser();
                newUser.UserName = userName;
                // A new user gets number 1 when no user has number 0; otherwise it takes the
                // shared counter. For example, with user 1 present and the counter at 10, the
                // candidate 1 is taken, so the loop picks 10 and leaves the counter at 11.
                if (this.GetAuthUser((ushort)0) == null)
                {
                    authNextUserNumber = 1;
                }
                else
                {
                    authNextUserNumber = m_authNextUserNumber;
                    m_authNextUserNumber = (ushort)(m_authNextUserNumber + 1);
                }
                // Keeps drawing from the counter until a number is unused; each draw advances the
                // shared counter, even for a rejected candidate.
                while (this.GetAuthUser(authNextUserNumber) != null)
                {
                    authNextUserNumber = m_authNextUserNumber;
                    m_authNextUserNumber = (ushort)(m_authNextUserNumber + 1);
                }
                newUser.UserNumber = authNextUserNumber;
                newUser.UserRole = TMWAUTH_USERROLE.SINGLEUSER;
                newUser.UserRoleExpiryInterval = 100;
                newUser.KeyChangeMethod = keyChangeMethod;
                // AuthUserAdd stores a copy of newUser, so this local object is not the one kept
                // in the array.
                this.AuthUserAdd(newUser);
            }
            return authNextUserNumber;
        }

        /// <summary>
        /// Same flow as AuthUserCertificateRcvd, but the role, expiry interval and key-change
        /// method come from the caller instead of the single-user role and 100. Returns the user's
        /// number, or 0 when the name is unknown and the operation isn't ADD.
        /// </summary>
        internal ushort AuthUserStatusChangeRcvd(string userName, TMWAUTH_OPERATION operation, TMWAUTH_KEYCHANGE_METHOD method, TMWAUTH_USERROLE role, ushort roleExpiryInterval)
        {
            ushort authNextUserNumber = 0;
            DALLEVIKAuthUser existingUser = null;
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                if (m_authUsers[i].UserName == userName)
                {
                    existingUser = m_authUsers[i];
                    break;
                }
            }
            if (existingUser != null)
            {
                authNextUserNumber = existingUser.UserNumber;
                if (operation == TMWAUTH_OPERATION.ADD || operation == TMWAUTH_OPERATION.CHANGE)
                {
                    existingUser.UserRole = role;
                    existingUser.UserRoleExpiryInterval = roleExpiryInterval;
                    existingUser.KeyChangeMethod = method;
                }
                else if (operation == TMWAUTH_OPERATION.DELETE)
                {
                    this.AuthUserRemove(existingUser);
                }
            }
            else if (operation == TMWAUTH_OPERATION.ADD)
            {
                DALLEVIKAuthUser newUser = new DALLEVIKAuthUser();
                newUser.UserName = userName;
                // New users are numbered exactly as for certificates, from the same static
                // counter.
                if (this.GetAuthUser((ushort)0) == null)
                {
                    authNextUserNumber = 1;
                }
                else
                {
                    authNextUserNumber = m_authNextUserNumber;
                    m_authNextUserNumber = (ushort)(m_authNextUserNumber + 1);
                }
                while (this.GetAuthUser(authNextUserNumber) != null)
                {
                    authNextUserNumber = m_authNextUserNumber;
                    m_authNextUserNumber = (ushort)(m_authNextUserNumber + 1);
                }
                newUser.UserNumber = authNextUserNumber;
                newUser.UserRole = role;
                newUser.UserRoleExpiryInterval = roleExpiryInterval;
                newUser.KeyChangeMethod = method;
                this.AuthUserAdd(newUser);
            }
            return authNextUserNumber;
        }

        /// <summary>
        /// Sets the key-change method of the first user with this name and returns that user's
        /// number; when no name matches, nothing changes and 0 is returned.
        /// </summary>
        internal ushort AuthUserKeyChangeRcvd(string userName, TMWAUTH_KEYCHANGE_METHOD method)
        {
            for (int i = 0; i < m_authUsers.Length; i++)
            {
                DALLEVIKAuthUser user = m_authUsers[i];
                if (user.UserName == userName)
                {
                    user.KeyChangeMethod = method;
                    return user.UserNumber;
                }
            }
            return 0;
        }

        /// <summary>
        /// Browsable(false) hides the session in property grids; the properties below carry
        /// category and description text for those grids.
        /// </summary>
        [Browsable(false)]
        public DALLEVIKSession Session
        {
            get
            {
                return m_managedSession;
            }
        }

        /// <summary>
        /// The getter and setter pass the array reference itself, so callers that edit its elements
        /// change the stored users directly.
        /// </summary>
        [Description("Secure Authentication user array."), Category("Configuration Settings"), ReadOnly(false)]
        public DALLEVIKAuthUser[] AuthUsers
        {
            get
            {
                return m_authUsers;
            }
            set
            {
                m_authUsers = value;
            }
        }

        [Category("Configuration Settings"), ReadOnly(false), Description("Secure Authentication Outstation Name.")]
        public string AuthOSName
        {
            get
            {
                return m_authOSName;
            }
            set
            {
                m_authOSName = value;
            }
        }

        /// <summary>
        /// Stored and returned by reference, so changes to the byte array after setting it are seen
        /// here.
        /// </summary>
        [Category("Configuration Settings"), Description("Authority Symmetric Certification Key."), ReadOnly(false)]
        public byte[] AuthoritySymCertKey
        {
            get
            {
                return m_authoritySymCertKey;
            }
            set
            {
                m_authoritySymCertKey = value;
            }
        }

        [Category("Configuration Settings"), Description("Authority Asymmetric Private Key File."), ReadOnly(false)]
        public string AuthorityAsymPrvKey
        {
            get
            {
                return m_authorityAsymPrvKey;
            }
            set
            {
                m_authorityAsymPrvKey = value;
            }
        }

        [Description("Authority Asymmetric Public Key File."), ReadOnly(false), Category("Configuration Settings")]
        public string AuthorityAsymPubKey
        {
            get
            {
                return m_authorityAsymPubKey;
            }
            set
            {
                m_authorityAsymPubKey = value;
            }
        }

        [Category("Configuration Settings"), Description("Secure Authentication Outstation Asymmetric Public Key File."), ReadOnly(false)]
        public string AuthOSAsymPubKey
        {
            get
            {
                return m_authOSAsymPubKey;
            }
            set
            {
                m_authOSAsymPubKey = value;
            }
        }

        [Description("Secure Authentication Outstation Asymmetric Private Key File."), ReadOnly(false), Category("Configuration Settings")]
        public string AuthOSAsymPrvKey
        {
            get
            {
                return m_authOSAsymPrvKey;
            }
            set
            {
                m_authOSAsymPrvKey = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing or reading this list. The setter stores the
        /// given list object as is, null included.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<TMWAUTH_KEYCHANGE_METHOD> AuthKeyChangeMethods
        {
            get
            {
                return m_authKeyChangeMethods;
            }
            set
            {
                m_authKeyChangeMethods = value;
            }
        }
    }
}
