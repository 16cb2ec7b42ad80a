/*
 * Tracks a named position in a circular buffer and flags when writes overwrite it. A mark is
 * active while its name is non-null; CheckPosition, called with each write position, advances an
 * overwritten mark and sets DataLost.
 */
using System;

namespace DALLEVIK.SCL.ProtocolAnalyzer
{

    /// <summary>
    /// Summary description for ProtocolBufferMark.
    /// </summary>
    public sealed class ProtocolBufferMark
    {
        private string m_strName;
	    	private int m_nPosition = 0;
	    	private bool m_bDataLost = false;

		public ProtocolBufferMark()
		{
		}

		public void	Clear()
		{
			//
			// Forget all about this mark
			//
		    m_nPosition = 0;
			m_bDataLost = false;
			m_strName = null;
		}

		public bool	InUse
		{
			get{return (m_strName != null);}
		}

		public string Name
		{
			get{return m_strName;}
			set{m_strName = value;}
		}

		public bool CheckName(String name)
		{
			// A mark named "" never matches here, though InUse still reports it active.
			if ((m_strName != "") && (m_strName == name))
				return true;
			return false;
		}

		public int Position
		{
			get{return m_nPosition;}
			set{m_nPosition = value;}
		}

		public void CheckPosition(int newPosition, int nBufferSize)
		{
			//
			// Only call this for active marks
			//
			if (m_strName != null)
			{
				//
				// The mark got overwritten
				//
				if (newPosition == m_nPosition)
				{
					m_bDataLost = true;

					// With buffer size 8, an overwritten mark at 7 wraps to 0.
					if (++m_nPosition >= nBufferSize)
						m_nPosition = 0;
				}
			}
		}

		public bool	DataLost
		{
			get{return m_bDataLost;}
		}

    }
}
