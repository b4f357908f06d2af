using System;
using System.Data;
using System.Data.SqlClient;

namespace fenbeRel
{
    /// <summary>
    /// Ties the sales of a counter depot to a recipe produced at a production depot (table
    /// HavuzSatisUretimPlan). A negative UretimNo or VardiyaNo means "take the sale's KayitNo or
    /// VardiyaNo". The plan is only read here.
    /// </summary>
    internal class HavuzSatisUretimPlan
    {
        private long m_lngSatisDepoID;
        private long m_lngUretimDepoID;
        private long m_lngReceteID;
        private int m_intUretimNo;
        private int m_intVardiyaNo;

        internal long SatisDepoID { get { return m_lngSatisDepoID; } }
        internal long UretimDepoID { get { return m_lngUretimDepoID; } }
        internal long ReceteID { get { return m_lngReceteID; } }
        internal int UretimNo { get { return m_intUretimNo; } }
        internal int VardiyaNo { get { return m_intVardiyaNo; } }

        private void Init()
        {
            m_lngSatisDepoID = 0;
            m_lngUretimDepoID = 0;
            m_lngReceteID = 0;
            m_intUretimNo = 0;
            m_intVardiyaNo = 0;
        }

        internal HavuzSatisUretimPlan(long SatisDepoID, long UretimDepoID, long ReceteID, int UretimNo, int VardiyaNo)
        {
            Init();
            m_lngSatisDepoID = SatisDepoID;
            m_lngUretimDepoID = UretimDepoID;
            m_lngReceteID = ReceteID;
            m_intUretimNo = UretimNo;
            m_intVardiyaNo = VardiyaNo;
        }
    }
}
