/*
 * Simulated point of type 0 that holds device attribute data. Its value lives in a public field
 * that is also exposed through AttrValue, and nothing here reads it from the native point, so it
 * holds only what callers assign.
 */
using System;
using DALLEVIK.SCL.DNP;

namespace DALLEVIK.SCL.DNP.Master
{
    public sealed class MDNPSimDeviceAttr : MDNPSimPoint
    {
        public DNPDataDeviceAttrValue m_DeviceAttrValue;

        public override Int16 PointType 
        {
            get
            {
                return 0;
            }
        }
        public override string PointTypeName
        {
            get
            {
                return "Device Attributes";
            }
        }

        unsafe public MDNPSimDeviceAttr(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase) 
            : base(p, dataBase)
        {
        }

        public DNPDataDeviceAttrValue AttrValue
        {
            get
            {
                return m_DeviceAttrValue;
            }
            set
            {
                m_DeviceAttrValue = value;
            }
        }
    };
}
