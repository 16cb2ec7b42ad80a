/*
 * Gives each object a process-wide numeric handle and keeps a static lookup from handle to object,
 * so code holding only a handle can find the object again with static_get. The constructor issues
 * the handle, but an object enters the lookup only when a derived class calls AddToDictionary, and
 * Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DALLEVIK.SCL
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DALLEVIKBaseObject : IDisposable
    {
        /// <summary>
        /// Starts at 1, so IntPtr.Zero is never issued as a handle.
        /// </summary>
        private static long g_HandleCounter = 1;
        private static Dictionary<System.IntPtr, DALLEVIKBaseObject> m_objects = new Dictionary<IntPtr, DALLEVIKBaseObject>();
        private IntPtr handle;

        public DALLEVIKBaseObject()
        {
            IntPtr handle;

            // The dictionary's lock also guards the counter, so two objects built on different
            // threads never get the same handle.
            lock (DALLEVIKBaseObject.m_objects)
            {
                handle = new IntPtr((long)(DALLEVIKBaseObject.g_HandleCounter++));
                this.handle = handle;
            }
        }

        private void Destroy()
        {
            RemoveFromDictionary(handle);
        }
        public IntPtr getHandle()
        {
            return handle;
        }
        /// <summary>
        /// Returns null for a handle that was never added or has already been removed.
        /// </summary>
        public static DALLEVIKBaseObject static_get(IntPtr handle)
        {
            lock (DALLEVIKBaseObject.m_objects)
            {
                DALLEVIKBaseObject ob = null;
                m_objects.TryGetValue(handle, out ob);
                return ob;
            }
        }
        protected void RemoveFromDictionary()
        {
            this.RemoveFromDictionary(this.handle);
        }
        protected void AddToDictionary()
        {
            this.AddToDictionary(this);
        }

        /// <summary>
        /// Keys on this object's own handle. A second call finds the entry and returns without
        /// adding, so registering again has no effect.
        /// </summary>
        private void AddToDictionary(DALLEVIKBaseObject ob)
        {
            lock (DALLEVIKBaseObject.m_objects)
            {
                DALLEVIKBaseObject mOb;
                bool found = m_objects.TryGetValue(handle, out mOb);
                if (found)
                {
                    return;//return because already added
                }
                // add to the dictionary.
                DALLEVIKBaseObject.m_objects.Add(handle, ob);
                return;
            }
        }
        private void RemoveFromDictionary(IntPtr handle)
        {
            lock (DALLEVIKBaseObject.m_objects)
            {
                DALLEVIKBaseObject.m_objects.Remove(handle);
            }
        }

        /// <summary>
        /// With disposing false nothing happens, and the entry stays in the lookup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                this.RemoveFromDictionary(this.handle);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
