/*
 * Simulated point of type 121 that reports an authentication security statistic as an unsigned
 * 32-bit count. The m_fromOS flag only switches the display name between outstation and master.
 * Value reads the native point each time it is called. GetPointValue copies the same reading into
 * the StatisticPointValue made by CreatePointValue, so CreatePointValue must run first: otherwise
 * the cast in GetPointValue fails on a null value.
 */
using System;
using DALLEVIK.SCL.DNP;

namespace DALLEVIK.SCL.DNP.Master
{
    public sealed class MDNPSimAuthSecStat : MDNPSimPoint
    {
        internal bool m_fromOS = false;
        public override Int16 PointType 
        {
            get
            {
                return 121;
            }
        }
        public override string PointTypeName
        {
            get
            {
                if (m_fromOS)
                    return "Outstation Authentication Security Statistics";
                else
                    return "Master Authentication Security Statistics";
            }
        }
        unsafe public UInt32 Value
        {
            get
            {
                return mdnpsim_authSecStatGetValue(SCLSimPoint);
            }
        }
        /// <summary>
        /// Builds a new counter-quality wrapper over the native point on each read instead of
        /// caching one.
        /// </summary>
        unsafe public override DALLEVIKQuality Quality
        {
            get
            {
                return new DNPCntrQuality(SCLSimPoint);
            }
        }
        unsafe public Boolean FromOS
        {
            get
            {
                return m_fromOS;
            }
            set
            {
                m_fromOS = value;
            }
        }

        unsafe internal MDNPSimAuthSecStat(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        {
        }

        unsafe internal sealed override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            // Creates the value holder only once; later calls keep the existing holder and its
            // stored value.
            if (m_pointValue == null)
                m_pointValue = new StatisticPointValue(this);
        }
        unsafe internal sealed override void GetPointValue()
        {
            // Uses the same native call as Value, so the copied value is only as fresh as the last
            // call here.
            UInt32 val = mdnpsim_authSecStatGetValue(SCLSimPoint);
            ((StatisticPointValue)m_pointValue).m_value = val;
        }
    };
}
