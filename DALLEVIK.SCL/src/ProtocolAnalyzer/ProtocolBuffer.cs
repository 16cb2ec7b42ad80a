/*
 * Stores protocol analyzer entries in a capacity-bounded list that drops its oldest tenth when
 * nearly full, and decides which entries are visible through a source bitmask plus a list of
 * filtered devices. Producers call Add, which gathers text into a pending entry and appends it
 * once that entry reports itself complete. A 500 ms Windows Forms timer on the UI thread compares
 * the last added and last provided indexes and raises the data-ready and filter-changed events, so
 * views pull data instead of being pushed every entry. All list access is serialized on the list
 * object's monitor, and callers can hold it across many reads with Lock and UnLock. Named marks
 * record list positions for text export, and XML save and load round-trip the whole list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Text;
using System.Threading;
using DALLEVIK.BugReporter;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


#pragma warning disable 1591

namespace DALLEVIK.SCL.ProtocolAnalyzer
{
	//======================================================================================
	// Buffer for holding received protocol data
	//======================================================================================
	public sealed class ProtocolBuffer : DALLEVIKBaseObject 
	{
		/// <summary>
		/// Stops the polling timer before base disposal; the finally makes sure base.Dispose(true)
		/// still runs if stopping the timer throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				try 
				{
					StopCheckForDataTimer();
				}
				finally 
				{
					base.Dispose(true);
				}
			} 
			else 
			{
				base.Dispose(false);
			}
		}
		/// <summary>
		/// Each event passes the buffer itself. Handlers run on whatever thread raises them: the UI
		/// thread for timer ticks, and the caller's thread for Clear, DoForceUpdate and the device
		/// filter methods.
		/// </summary>
		public delegate void ProtocolDataReadyEventDelegate(ProtocolBuffer buf);
		public event ProtocolDataReadyEventDelegate ProtocolDataReadyEvent;
		public delegate void ProtocolFilterChangedEventDelegate(ProtocolBuffer buf);
		public event ProtocolFilterChangedEventDelegate ProtocolFilterChangedEvent;
		public delegate void ProtocolDeviceFilterChangedEventDelegate(ProtocolBuffer buf);
		public event ProtocolDeviceFilterChangedEventDelegate ProtocolDeviceFilterChangedEvent;
		public delegate void ProtocolBufferClearedEventDelegate(ProtocolBuffer buf);
		public event ProtocolBufferClearedEventDelegate ProtocolBufferClearedEvent;

		/// <summary>
		/// Static, so the numbering used by DoTest carries on across calls and across instances.
		/// </summary>
		static int tickCount = 0;
		/// <summary>
		/// Pending entry that Add keeps extending until it reports IsComplete; only then is it
		/// appended to the list.
		/// </summary>
		ProtocolDataObject m_tempPDO = null;
		List<ProtocolDataObject> m_protocolDataList = null;
		List<ProtocolBufferMark> m_clsMarks = null;
		/// <summary>
		/// Devices whose entries are hidden. Guarded by its own monitor, separate from the data
		/// list's.
		/// </summary>
		List<DALLEVIKBaseObject> deviceFilterObjects;
		int m_lastAddedIndex = 0;		//Index of last item in list when list updated
		int m_lastProvidedIndex = 0;	//Index of last item in list that was rturned to caller
		/// <summary>
		/// Running count of stored entries that pass CheckFilter. Add and eviction adjust it step
		/// by step, and UpdateMaxVisiblePdos recounts it in full.
		/// </summary>
		int m_numPosibleVisibleLines = 0;
		/// <summary>
		/// Set by UpdateDiagIdMask and consumed on the next timer tick, so several mask changes in
		/// a row raise a single filter-changed event.
		/// </summary>
		bool m_needFilterChangedEvent = false;
		bool m_bPauseBuffer = false;
		bool m_bLastPauseBuffer = false;
		bool m_bSilentBuffer = false;
		bool m_bClearInProgress = false;
		bool m_bForceUpdate = false;
		SCLDIAG_ID m_filterMask = SCLDIAG_ID.EMPTY;
		SCLDIAG_ID m_lastFilterMask = SCLDIAG_ID.EMPTY;
		string m_strUpdateCmd = null;
		System.Windows.Forms.Timer m_checkForProtocolDataTimer;

		/// <summary>
		/// Timer tick handler. The filter-changed event fires even while the buffer is paused,
		/// silenced or clearing. Data-ready only fires when none of those holds and either new
		/// entries exist or a forced update is pending.
		/// </summary>
		public void ProtoCheckForProtocolData_Elapsed(object sender, System.EventArgs e) 
		{
			//See if any data is available
			if (m_needFilterChangedEvent)
			{
				m_needFilterChangedEvent = false;
				if (ProtocolFilterChangedEvent != null)
				{
					ProtocolFilterChangedEvent(this);
				}
			}
			if(m_bClearInProgress == false && m_bPauseBuffer == false && m_bSilentBuffer == false) 
			{
                if (m_bForceUpdate || m_lastProvidedIndex != m_lastAddedIndex)
                {
                    // Snapshot taken before the event so that entries added while handlers run
                    // still differ from m_lastProvidedIndex and are reported on the next tick.
                    int lastAddedIndex = m_lastAddedIndex;
                    if (ProtocolDataReadyEvent != null) 
                    {
                        ProtocolDataReadyEvent(this);
                    }
                    //Update our indicator so that in the next pass we 
                    // don't update the output
                    m_lastProvidedIndex = lastAddedIndex;
                }
			}
		}

		//===================================================================
		// Public lock and unlock functions to lock the entire protocol data
		// list for time consuming operations like copying into tables or lists.
		// Much more efficient to do the locking once for many operations instead
		// of calling public function repetedly to get data. This lock should
		// be held for a very short amount of time to avoid slowing down the target.
		//===================================================================
		public void Lock()
		{
			// Every other member locks this same list object. Monitor is reentrant, so a thread
			// holding Lock can still call CurSize, getPdoAtIndex and the like without blocking
			// itself. Each Lock must be paired with UnLock on the same thread.
			Monitor.Enter(m_protocolDataList);
		}
		public void UnLock()
		{
			Monitor.Exit(m_protocolDataList);
		}
		//===================================================================
		public String GetUpdateCmd () 
		{
			return m_strUpdateCmd;
		}
		public void SetUpdateCmd (String updateCmd) 
		{
			m_strUpdateCmd = updateCmd;
		}

		//===================================================================
		public bool ClearInProgress 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bClearInProgress;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bClearInProgress = value;
			}
		}

		/// <summary>
		/// Write-only switch for the polling timer. The constructor creates the timer disabled, so
		/// no events are raised until this is set true.
		/// </summary>
		public bool EnableCheckForDataTimer
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
                m_checkForProtocolDataTimer.Enabled = value;
			}
		}


		//===================================================================

		public bool PauseProtocolAnalyzer 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return m_bPauseBuffer;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				m_bPauseBuffer = value;
			}
		}
		public bool LastPauseProtocolAnalyzer 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return m_bLastPauseBuffer;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				m_bLastPauseBuffer = value;
			}
		}
		/// <summary>
		/// Has the same effect as pausing on Add and on the timer tick, but is held in a separate
		/// flag.
		/// </summary>
		public bool SilenceProtocolAnalyzer 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return m_bSilentBuffer;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				m_bSilentBuffer = value;
			}
		}

		/// <summary>
		/// Equals the list Count right after the latest append; it is not the index of the last
		/// element. Eviction shifts it down by the removed amount.
		/// </summary>
		public int LastAddedIndex 
		{
			get {
				return m_lastAddedIndex;
			}
			set {
				m_lastAddedIndex = value;
			}
		}
		public int LastProvidedIndex 
		{
			get {
				return m_lastProvidedIndex;
			}
			set {
				m_lastProvidedIndex = value;
			}
		}

		public bool ForceUpdate 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return m_bForceUpdate; // must lock object before manipulating this variable
			}
		}

		public SCLDIAG_ID LastFilterMask 
		{
			get {
				return m_lastFilterMask;
			}
			set {
				m_lastFilterMask = value;
			}
		}

		public SCLDIAG_ID FilterMask 
		{
			get {
				return m_filterMask;
			}
			set 
			{
				m_filterMask = value;
			}
		}

		/// <summary>
		/// The list Capacity also sets the eviction threshold in Add. The setter clears all data
		/// first, so Count is 0 and any non-negative capacity is accepted.
		/// </summary>
		public int MaxSize 
		{
			get {
				Monitor.Enter(m_protocolDataList);
				int returnVal = m_protocolDataList.Capacity;
				Monitor.Exit(m_protocolDataList);
				return returnVal;
			}
			set {
				Clear();
				Monitor.Enter(m_protocolDataList);
				m_protocolDataList.Capacity = value;
				Monitor.Exit(m_protocolDataList);
			}
		}
		//---------------------------------------------------------------------------
		public int CurSize 
		{
			get {
				Monitor.Enter(m_protocolDataList);
				int returnVal = m_protocolDataList.Count;
				Monitor.Exit(m_protocolDataList);
				return returnVal;
			}
		}

		public int MaxPosibleVisibleLines 
		{
			get {
				return m_numPosibleVisibleLines;
			}
		}

        /// <summary>
        /// The other members lock on whichever list object this field holds at the moment they run.
        /// </summary>
        public List<ProtocolDataObject> ProtocolBuf 
		{
			get { return m_protocolDataList; }
			set { m_protocolDataList = value; }
		}

		//---------------------------------------------------------------------
		// Given the index into the protocol data list this will give the index
		// into the scroll box taking the current filter into account.
		//---------------------------------------------------------------------
		public int ConvertPDOIndexToScrollIndex(int pdoIndex)
		{
			int scrollIndex = 0;
			if(pdoIndex == -1) // Input is flag to fail conversion
				return (-1);
			Monitor.Enter(m_protocolDataList);
            for (int i = 0; i < m_protocolDataList.Count; i++)
            {
                ProtocolDataObject pdo = m_protocolDataList[i];
                if (CheckFilter(pdo))
                {
                    scrollIndex++;
                    if (pdoIndex == i) // This is the spot
                        break;
                }
            }
            Monitor.Exit(m_protocolDataList);
			return scrollIndex;
		}
		//---------------------------------------------------------------------
		public int ConvertScrollIndexToPDOIndex(int scrollIndex)
		{
			int  scrollCount = 0;
			int i;
			Monitor.Enter(m_protocolDataList);
            for (i = 0; i < m_protocolDataList.Count; i++)
            {
                ProtocolDataObject pdo = m_protocolDataList[i];
                if (CheckFilter(pdo))
                {
                    if (scrollCount++ == scrollIndex) // This is the spot
                        break;
                }
            }
            Monitor.Exit(m_protocolDataList);
            return i;
		}

		//=====================================
		// Constructor
		//=====================================
		public ProtocolBuffer(int _size) 
		{
			bool constructed = false;
			try 
			{
				m_tempPDO = null;
				m_lastAddedIndex = 0;
				m_lastProvidedIndex = 0;
				m_numPosibleVisibleLines = 0;
				m_bPauseBuffer = false;
				m_bLastPauseBuffer = false;
				m_bSilentBuffer = false;
                m_bClearInProgress = false;
                m_filterMask = SCLDIAG_ID.EMPTY;
                m_lastFilterMask = SCLDIAG_ID.EMPTY;
	            m_bForceUpdate = false;
				deviceFilterObjects = new System.Collections.Generic.List<DALLEVIKBaseObject>();
				m_protocolDataList = new System.Collections.Generic.List<ProtocolDataObject>();
				m_protocolDataList.Capacity = _size;

				// Ten empty mark slots are created up front. Mark only reuses or fills these
				// slots, so at most ten marks exist at a time.
				m_clsMarks = new System.Collections.Generic.List<ProtocolBufferMark>();
				m_clsMarks.Capacity = 10;
				for(int i=0;i<m_clsMarks.Capacity;i++) 
				{
					m_clsMarks.Add (new ProtocolBufferMark());
				}

                m_checkForProtocolDataTimer = new System.Windows.Forms.Timer();
                m_checkForProtocolDataTimer.Interval = 500;
                m_checkForProtocolDataTimer.Enabled = false;
                m_checkForProtocolDataTimer.Tick += new System.EventHandler(ProtoCheckForProtocolData_Elapsed);
				constructed = true;
			} // try
			finally 
			{
				if(!constructed) 
				{
					base.Dispose(true);
				}
			}
		}

		//---------------------------------------------------------------------
		public ProtocolBuffer() : this(10000)
		{
		}

		//---------------------------------------------------------------------
		private void StopCheckForDataTimer() 
		{
            m_checkForProtocolDataTimer.Enabled = false;
		}

		//===================================
		// Save to file in Xml format
		//===================================
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SaveAsXml(string fileName)
		{
			StreamWriter outputFileStream = null;

			if (fileName == "") 
			{
				return (false);
			}

			Monitor.Enter(m_protocolDataList);
			try 
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ProtocolDataObject[]));
				outputFileStream = new StreamWriter(new FileStream(fileName, FileMode.Create), new UTF8Encoding());
				if(outputFileStream != null) 
				{
					ProtocolDataObject[] pdoArray = m_protocolDataList.ToArray();
					serializer.Serialize(outputFileStream, pdoArray);
                    outputFileStream.Close();
                    outputFileStream = null;
					Monitor.Exit(m_protocolDataList);
					return (true);
				}
				
			} // try
			catch(Exception e) 
			{
                ShowExceptionDialog.Display(e, "ProtocolBuffer::SaveAsXml error", false);
				Debug.WriteLine(e.Message);
			}
			finally 
			{
				if (outputFileStream != null) 
				{
					outputFileStream.Close();
				}
			}
			Monitor.Exit(m_protocolDataList);
			return (false);
		}

		//---------------------------------------------------------------------
		public static ProtocolBuffer OpenAsXml(string fileName)
		{
			if (fileName == "") 
			{
				return (null);
			}
			FileStream xmlFileStream = null;
			ProtocolBuffer protocolBuffer = new ProtocolBuffer(10000); //use some default Max size
			XmlSerializer serializer = new XmlSerializer(typeof(ProtocolDataObject[]));

			try 
			{
				xmlFileStream = new FileStream(fileName, FileMode.Open);
				XmlTextReader reader = new XmlTextReader(xmlFileStream);
				// With no resolver, external resources referenced by the XML are not fetched.
				reader.XmlResolver = null;
				protocolBuffer.m_protocolDataList.Clear();
				ProtocolDataObject[] pdoArray = (ProtocolDataObject[]) serializer.Deserialize(reader);
				// Entries go through Add, so each one is rebuilt through the normal path and the
				// usual eviction applies. A file with more than 9000 entries ends up missing its
				// oldest ones.
				for (int i = 0; i < pdoArray.GetLength(0); i++) 
				{
					protocolBuffer.Add(pdoArray[i]);
				}
			} // try
			catch(FileNotFoundException e) 
			{
                ShowExceptionDialog.Display(e, "ProtocolBuffer::OpenAsXml error", false);
				Debug.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                int n;
                string strLine;
                bool foundError = false;
                // On a parse failure the file is read again line by line to point the user at
                // ProtocolText lines with a bare '&'. Any '&' on a line that also holds "&lt" or
                // "&gt" is not reported.
                if (xmlFileStream != null)
                    xmlFileStream.Seek(0, System.IO.SeekOrigin.Begin);
                // Reuses the already open stream from its start; the finally below closes it.
                StreamReader theInputFileStreamReader = (xmlFileStream != null) ? new System.IO.StreamReader(xmlFileStream) : null;
                n = 0;
                while (theInputFileStreamReader != null && !theInputFileStreamReader.EndOfStream)
                {
                    n++;
                    strLine = theInputFileStreamReader.ReadLine();
                    if (strLine.Contains("ProtocolText") && strLine.Contains("&") && !strLine.Contains("&lt") && !strLine.Contains("&gt"))
                    {
                        MessageBox.Show("Found & in ProtocolText on line " + n + "\n" + strLine + "\nTry editing this line to remove this control sequence.");
                        foundError = true;
                    }
                }
                string message = null;
                if (foundError)
                {
                    message = "Load of file  " + fileName + "  Failed\nTry editing the lines that contained the control sequences";
                }
                else
                {
                    message = "Load of file  " + fileName + "  Failed\nCompare the contents of this file to one generated by Saving Protocol Analyzer Log as XML from this Test Harness\n";
                    if(e.InnerException != null)
                    {
                        message = message + e.InnerException.Message;
                    }
                }
                MessageBox.Show(message, "Open Protocol Analyzer Log Failed");
                protocolBuffer = null;
            }
			finally 
			{
				if (xmlFileStream != null) 
				{
					xmlFileStream.Close();
				}
			}
			return protocolBuffer;
		}

		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SaveAsText(string fileName, string mode, string markStart, string markEnd) 
		{
			StreamWriter outputFileStream;
			int markIndexStart = -1;
			int markIndexEnd = -1;
			if (m_protocolDataList.Count == 0) 
			{
				return (false);
			}
			if (markStart != "begin") 
			{
				for (int i = 0; i < m_clsMarks.Capacity; i++) 
				{
					if (m_clsMarks[i].CheckName(markStart)) 
					{
						markIndexStart = m_clsMarks[i].Position;
						break;
					}
				}
			}
			else 
			{
				markIndexStart = 0;
			}
			if (markEnd != "end") 
			{
				for (int i = 0; i < m_clsMarks.Capacity; i++) 
				{
					if (m_clsMarks[i].CheckName(markEnd)) 
					{
						markIndexEnd = m_clsMarks[i].Position;
						break;
					}
				}
			}
			else 
			{
				markIndexEnd = m_lastAddedIndex;
			}
			if ((markIndexStart >= 0) && (markIndexEnd >= 0)) 
			{
				FileInfo fileInfoPointer = new FileInfo(fileName);
				if(fileInfoPointer != null) 
				{
					// An existing read-only file gives false. A missing file is created. mode
					// "append" adds to the file, and any other value overwrites it.
					if (!(fileInfoPointer.Exists && fileInfoPointer.IsReadOnly)) 
					{
						if (mode == "append") 
						{
							outputFileStream =  fileInfoPointer.AppendText();
						}
						else 
						{
							outputFileStream =  fileInfoPointer.CreateText();
						}
						if ( outputFileStream != null) 
						{
							string strToWrite;
							// The empty-list check and the mark lookups above run without the
							// lock. Only the copy loop holds it.
							Monitor.Enter(m_protocolDataList);
							try
							{
							for (int j = markIndexStart; j < markIndexEnd; j++) 
							{
								ProtocolDataObject pdo = m_protocolDataList[j];
								if (CheckFilter(pdo))
								{
                                    strToWrite = null;
									// The timestamp prefix depends on the TIMESTAMP filter bit as
									// well as a non-null time. Embedded newlines are removed so
									// that every entry fits on one line.
									if((m_filterMask & SCLDIAG_ID.TIMESTAMP) != 0 && (pdo.Time != null)) 
									{
										strToWrite = pdo.Time.ToLogString();
									}
									strToWrite = strToWrite + pdo.ProtocolText.Replace("\n","");
									outputFileStream.WriteLine(strToWrite);
								}
							}
							}
							finally
							{
								Monitor.Exit(m_protocolDataList);
								outputFileStream.Close();
							}
							return true;
						}
						else 
						{
							return false;
						}
					}
				}
				return false;
			}
			else 
			{
				return false;
			}
		}

		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Mark(string name) 
		{
			if (name != "begin" && name != "end") 
			{
				for (int i = 0; i < m_clsMarks.Count; ++i) 
				{
					if (m_clsMarks[i].CheckName(name)) 
					{
						m_clsMarks[i].Position = m_lastAddedIndex;
						return true;
					}
					if (m_clsMarks[i].InUse == false) 
					{
						m_clsMarks[i].Name = name;
						m_clsMarks[i].Position = m_lastAddedIndex;
						return true;
					}
				}
			}
			return false;
		}
		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DeleteMark(string name) 
		{
			if (name != "begin" && name != "end") 
			{
				for (int i = 0; i < m_clsMarks.Count; ++i) 
				{
					if (m_clsMarks[i].CheckName(name)) 
					{
						m_clsMarks[i].Clear();
						return true;
					}
				}
			}
			return (false);
		}

		//---------------------------------------------------------------------
		public void Clear() 
		{
			Monitor.Enter(m_protocolDataList);
			m_bClearInProgress = true;
			m_protocolDataList.Clear();
			m_numPosibleVisibleLines = 0;
			m_lastProvidedIndex = 0;
			m_lastAddedIndex = 0;

			ProtocolDataObject.ResetCurID();
			m_tempPDO = null;

			for (int i = 0; i < m_clsMarks.Count; i++) 
			{
				if(m_clsMarks[i].InUse) 
				{
					m_clsMarks[i].Clear();
				}
			}
			Monitor.Exit(m_protocolDataList);
			UpdateMaxVisiblePdos();
			if (ProtocolBufferClearedEvent != null) 
			{
				ProtocolBufferClearedEvent(this);
			}
			m_bClearInProgress = false;
		}
		//---------------------------------------------------------------------
		public enum FindDirection 
		{
			NEXT,
			PREV
		};
		//---------------------------------------------------------------------
		public int Find(FindDirection direction, int startIndex, string searchStr, [MarshalAs(UnmanagedType.U1)]bool matchCase)
		{
			bool found = false;
			int  foundIndex;
			int startLoop = 0;

			Monitor.Enter(m_protocolDataList);
			if (direction == FindDirection.NEXT) 
			{
				// startLoop is the exclusive upper bound for NEXT (Count) and the inclusive lower
				// bound for PREV (0).
				startLoop = m_protocolDataList.Count;
			}
			else 
			{
				startLoop = 0;
			}
			if(startIndex < m_protocolDataList.Count && startIndex >= 0) 
			{
				int i;
				for (i = startIndex; !found; ) 
				{
					if (direction == FindDirection.NEXT) 
					{
						if (i >= startLoop) 
						{
							break;
						}
					}
					else 
					{
						if (i < startLoop) 
						{
							break;
						}
					}
					ProtocolDataObject pdo = m_protocolDataList[i];
					string protocolData = null;
					if(CheckFilter(pdo)) 
					{
						protocolData = pdo.ProtocolText;
						if (matchCase == true) 
						{
							// Do case sensitive search
							if (protocolData.Contains(searchStr) == true) 
							{
								found = true;
								break;
							}
						}
						else 
						{
							// Do case insensitive search
							if (protocolData.ToUpper().Contains(searchStr.ToUpper()) == true) 
							{
								found = true;
								break;
							}
						}
					}
					if (direction == FindDirection.NEXT) 
					{
						i++;
					}
					else 
					{
						i--;
					}
				}
				if (found)
				{
					Monitor.Exit(m_protocolDataList);
					return (foundIndex = i);
				}
			}
			Monitor.Exit(m_protocolDataList);
			return (-1);
		}

		//---------------------------------------------------------------------
		//Used only by Protocol Analyzer, can't try to sync ID with index
		public int getIndexOfID(long id)
		{
			int mid, low, high;
			low = 0;

			Monitor.Enter(m_protocolDataList);
			high = m_protocolDataList.Count - 1;
			while (low <= high)
			{
				mid = (high + low) / 2;
				long deltaVal = m_protocolDataList[mid].PdoID - id;
				if (deltaVal == 0)
				{
					Monitor.Exit(m_protocolDataList);
					return (mid);
				}
				else if (deltaVal < 0)
				{
					low = mid + 1;
				}
				else 
				{
					high = mid - 1;
				}
			}
			Monitor.Exit(m_protocolDataList);
			return (-1);
		}

		//---------------------------------------------------------------------
		public ProtocolDataObject getPdoAtBufID(long id)
		{
			Monitor.Enter(m_protocolDataList);

			int index = getIndexOfID(id);
			if (index != -1)
			{
				ProtocolDataObject tempPdo = new ProtocolDataObject(m_protocolDataList[index]);
				Monitor.Exit(m_protocolDataList);
				return (tempPdo);
			}
			Monitor.Exit(m_protocolDataList);
			return (null);
		}

		//---------------------------------------------------------------------
		public ProtocolDataObject getPdoAtIndex(int index)
		{
			Monitor.Enter(m_protocolDataList);
			if (index >= 0 && index < m_protocolDataList.Count)
			{
				ProtocolDataObject tempPdo = new ProtocolDataObject(m_protocolDataList[index]);
				Monitor.Exit(m_protocolDataList);
				return (tempPdo);
			}
			Monitor.Exit(m_protocolDataList);
			return (null);
		}

		//---------------------------------------------------------------------
		public void Insert(string text) 
		{
			Add(SCLDIAG_ID.MMI, null, null, null, null, text);
		}

		//---------------------------------------------------------------------
		public void Add(SCLDIAG_ID sourceId, DALLEVIKChannel _channel, DALLEVIKSession _session, DALLEVIKSector _sector, DALLEVIKTime _time, string text) 
		{
			if (m_bPauseBuffer || m_bClearInProgress || m_bSilentBuffer )
			{
				return;
			}
			Monitor.Enter(m_protocolDataList);
			// Make sure that everything added stays an absolute order
			// to retain consistent correlation
			ProtocolDataObject tempPDO = m_tempPDO;
			if (tempPDO == null) 
			{
				m_tempPDO = new ProtocolDataObject(sourceId, _channel, _session, _sector, _time, text);
			}
			else 
			{
				tempPDO.Add(sourceId, text);
			}

			// Remove fraction of entries from the top when the list gets 
			// close to max size
			int RemoveSize = (m_protocolDataList.Capacity / 10);

			// Is the buffer nearly full?
			if ((m_protocolDataList.Capacity - m_protocolDataList.Count) < RemoveSize) 
			{
				for(int i=0; i<RemoveSize; ++i) 
				{
					//Am I going to delete filtered data? If so reduce m_numPosibleVisibleLines
					ProtocolDataObject pdo = m_protocolDataList[i];
					if (CheckFilter(pdo))
					{
						m_numPosibleVisibleLines--;
					}
				}
				m_protocolDataList.RemoveRange(0, RemoveSize);
				// Both progress indexes shift by the same amount, so their difference, which the
				// timer tick compares, stays the same.
				m_lastAddedIndex -= RemoveSize;
				m_lastProvidedIndex -= RemoveSize;
				// Adjust marks
				for (int i = 0; i < m_clsMarks.Count; i++) 
				{
					if (m_clsMarks[i].InUse) 
					{
						int result = m_clsMarks[i].Position - RemoveSize;
						// A mark that pointed into the dropped range is clamped to 0, the new
						// oldest entry.
						m_clsMarks[i].Position = ((result >= 0) ? result : 0);
					}
				}
			}
			if (m_tempPDO.IsComplete == true) 
			{
				m_protocolDataList.Add(m_tempPDO);
				m_lastAddedIndex = m_protocolDataList.Count;
				if (CheckFilter(m_tempPDO))
				{
					m_numPosibleVisibleLines++;
				}
				m_tempPDO = null;
			}
			Monitor.Exit(m_protocolDataList);
		}
		//---------------------------------------------------------------------
		public void Add(ANLZ_ID id, string text)
		{
			Add(id.sourceId, id.Channel, id.Session, id.Sector, null, text);
		}
		//---------------------------------------------------------------------
		public void Add(ProtocolDataObject pdo) 
		{
			string pdoText;
			DALLEVIKTime pdoTime;
			DALLEVIKSector pdoSector;
			DALLEVIKSession pdoSession;
			DALLEVIKChannel pdoChannel;
			SCLDIAG_ID srcID = pdo.SourceID;
			pdoChannel = pdo.Channel;
			pdoSession = pdo.Session;
			pdoSector = pdo.Sector;
			pdoTime = pdo.Time;
			pdoText = pdo.ProtocolText;
			Add(srcID, pdoChannel, pdoSession, pdoSector, pdoTime, pdoText);
		}

		//---------------------------------------------------------------------
		public void DoForceUpdate()
		{
			m_bForceUpdate = true;
			if(ProtocolDataReadyEvent != null)
			{
				ProtocolDataReadyEvent(this);
			}
			m_lastProvidedIndex = m_lastAddedIndex;
			m_bForceUpdate = false;
		}
		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckTimeStamp()
		{
			return ((m_filterMask & SCLDIAG_ID.TIMESTAMP) != 0) ? true :false ;
		}
		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckFilter(ProtocolDataObject pdo)
		{
			if (pdo == null)
				return (false);
			SCLDIAG_ID srcId = pdo.SourceID;

			if ((srcId & SCLDIAG_ID.MMI) != 0) 
			{
				return (m_filterMask & SCLDIAG_ID.MMI) != 0;
			}
			if ((srcId & SCLDIAG_ID.OPC) != 0) 
			{
				return (m_filterMask & SCLDIAG_ID.OPC) != 0;
			}
			if ((srcId & SCLDIAG_ID.ERROR) != 0) 
			{
				return (m_filterMask & SCLDIAG_ID.ERROR) != 0;
			}
            if (IsDeviceFiltered(pdo.Channel) == false && IsDeviceFiltered(pdo.Session) == false && IsDeviceFiltered(pdo.Sector) == false)
            {
                if ((srcId & SCLDIAG_ID.TARGET) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.TARGET) != 0;
                }
                if ((srcId & SCLDIAG_ID.USER) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.USER) != 0;
                }
                if ((srcId & SCLDIAG_ID.APPL) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.APPL) != 0;
                }
                if ((srcId & SCLDIAG_ID.TPRT) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.TPRT) != 0;
                }
                if ((srcId & SCLDIAG_ID.LINK) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.LINK) != 0;
                }
                if ((srcId & SCLDIAG_ID.PHYS) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.PHYS) != 0;
                }
                if ((srcId & SCLDIAG_ID.STATIC_DATA) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.STATIC_DATA) != 0;
                }
                if ((srcId & SCLDIAG_ID.STATIC_HDRS) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.STATIC_HDRS) != 0;
                }
                if ((srcId & SCLDIAG_ID.EVENT_DATA) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.EVENT_DATA) != 0;
                }
                if ((srcId & SCLDIAG_ID.EVENT_HDRS) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.EVENT_HDRS) != 0;
                }
                if ((srcId & SCLDIAG_ID.CYCLIC_DATA) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.CYCLIC_DATA) != 0;
                }
                if ((srcId & SCLDIAG_ID.CYCLIC_HDRS) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.CYCLIC_HDRS) != 0;
                }
                if ((srcId & SCLDIAG_ID.SECURITY_DATA) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.SECURITY_DATA) != 0;
                }
                if ((srcId & SCLDIAG_ID.SECURITY_HDRS) != 0)
                {
                    return (m_filterMask & SCLDIAG_ID.SECURITY_HDRS) != 0;
                }
                return true;
            }
			else
			{
				return false;
			}
		}

		//---------------------------------------------------------------------
		// Set filter bit to state.
		//---------------------------------------------------------------------
		public void UpdateDiagIdMask(SCLDIAG_ID maskBit, [MarshalAs(UnmanagedType.U1)]bool state)
		{
			if (state == true) 
			{
				m_filterMask = m_filterMask | maskBit;
			}
			else 
			{
				m_filterMask = m_filterMask & ~maskBit;
			}
			m_needFilterChangedEvent = true;
		}

		//---------------------------------------------------------------------
		// Determine maximum number of visible lines in data buffer
		//---------------------------------------------------------------------
		public void UpdateMaxVisiblePdos()
		{
			Monitor.Enter(m_protocolDataList);
			int visibleLines = 0;
            for (int i = 0; i < m_protocolDataList.Count; i++)
            {
                ProtocolDataObject pdo = m_protocolDataList[i];
                if (pdo != null)
                {
                    if (CheckFilter(pdo))
                    {
                        visibleLines++;
                    }
                }
            }
            m_numPosibleVisibleLines = visibleLines;
			Monitor.Exit(m_protocolDataList);
		}

        //---------------------------------------------------------------------
        // Determine the state of the selected filter bit.
        //---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDiagIdMaskBit(SCLDIAG_ID maskBit)
		{
			return (((m_filterMask & maskBit) == 0) ? false : true);
		}

		//---------------------------------------------------------------------
		// Debug test functions: This is a test of the ProtocolBuffer class code
		//---------------------------------------------------------------------
		public void DoTest()
		{
			uint total;
			int i;

			ANLZ_ID inLocation = new ANLZ_ID();

			// A nominal test
			total = 5;
			do 
			{
				string temp;
				temp = "test string (mmi)" + tickCount + "\n";
				for(i = 0; i < 5; ++i) 
				{
					temp = temp + "test string (mmi)" + tickCount + "." + i.ToString() + "\n";
				}
				inLocation.sourceId = SCLDIAG_ID.MMI;
				inLocation.Channel = null;
				inLocation.Session = null;
				inLocation.Sector = null;
				Add(inLocation, temp);
				tickCount++;
				total--;
			} while (total > 0);
			total = 4;
			do 
			{
				string temp;
				temp = "test string (user)" + tickCount + "\n";
				for(i = 0; i < 5; ++i) 
				{
					temp = temp + "test string (user)" + tickCount + "." + i.ToString() + "\n";
				}
				inLocation.sourceId = SCLDIAG_ID.USER;
				inLocation.Channel = null;
				inLocation.Session = null;
				inLocation.Sector = null;
				Add(inLocation, temp);
				tickCount++;
				total--;
			} while (total > 0);
			total = 3;
			do 
			{
				string temp;
				temp = "test string (error)" + tickCount + "\n";
				for(i = 0; i < 5; ++i) 
				{
					temp = temp + "test string (error)" + tickCount + "." + i.ToString() + "\n";
				}
				inLocation.sourceId = SCLDIAG_ID.ERROR;
				inLocation.Channel = null;
				inLocation.Session = null;
				inLocation.Sector = null;
				Add(inLocation, temp);
				tickCount++;
				total--;
			} while (total > 0);
		}
		//---------------------------------------------------------------------
		public enum GetPdoDirection { TOP, CENTER, BOTTOM };
		//pdoIndex is the pdo index to set the top, center, or bottom
		//count is the number of lines to go + or - from that point
		//returns a list of pdos, if returned list is empty, no pdos passed filters
		public List<ProtocolDataObject> GetPdosAt(int pdoIndex, int count, GetPdoDirection dir)
		{
			if (this.CurSize == 0) { return null; }
			Monitor.Enter(m_protocolDataList);

			//Create new list type
			List<ProtocolDataObject> returnList = new List<ProtocolDataObject>();

			int tempIndex;
			int numLines;

			//Make sure start index is safe
			tempIndex = pdoIndex;
			if (pdoIndex > this.CurSize-1) { tempIndex = this.CurSize-1; }
			tempIndex = (tempIndex >= 0) ? tempIndex : 0;

			//if there are no pdos in the buffer that pass the filter, the buffer is empty
			//find lowest index that passes filter
			//if we are on TOP, find the pdo with the lowest index
			if (dir == GetPdoDirection.TOP)
			{
				ProtocolDataObject pdo = (ProtocolDataObject) m_protocolDataList[tempIndex];
				while (CheckFilter(pdo) == false)
				{
					tempIndex--;
					if (tempIndex <= 0)
					{
						tempIndex = 0;
						break;
					}
					pdo = (ProtocolDataObject)m_protocolDataList[tempIndex];
				}
			}
			//if we are on BOTTOM, find the pdo with highest index and end loop
			else if (dir == GetPdoDirection.BOTTOM)
			{
				ProtocolDataObject pdo = (ProtocolDataObject)m_protocolDataList[tempIndex];
				while (CheckFilter(pdo) == false)
				{
					tempIndex++;
					if (tempIndex >= m_protocolDataList.Count - 1)
					{
						tempIndex = m_protocolDataList.Count - 1;
						break;
					}
					pdo = (ProtocolDataObject)m_protocolDataList[tempIndex];
				}
			}


			//if the available lines exceed count, stop getting pdos
			//pdos array index is = the index in the buffer, starting from param index
			//numLines++ for every line gotten
			// starting from top
			if (dir == GetPdoDirection.TOP || dir == GetPdoDirection.CENTER)
			{
				numLines = 0;
				if (tempIndex < m_protocolDataList.Count)
				{
					for (int i = tempIndex; i < m_protocolDataList.Count; i++)
					{
						ProtocolDataObject pdo = (ProtocolDataObject) m_protocolDataList[i];
						if (pdo != null)
						{
							if (CheckFilter(pdo))
							{
								returnList.Add(pdo);
								// Collection stops once the summed Lines reach count, so the last
								// entry may overshoot. Example: count 10 with 4-line entries
								// returns 3 entries totalling 12 lines.
								numLines = numLines + pdo.Lines;
								if (numLines >= count)
								{
									break;
								}
							}
						}
					}
				}
			}

			//if dir = bottom, collect pdos going up from the start index
			if(dir == GetPdoDirection.BOTTOM)
			{
				numLines = 0;
				if (tempIndex >= 0)
				{
					for (int i = tempIndex; i >= 0; i--)
					{
						ProtocolDataObject pdo = (ProtocolDataObject) m_protocolDataList[i];
						if (pdo != null)
						{
							if (CheckFilter(pdo))
							{
								// Inserting at the front keeps the result in ascending list order
								// while the scan moves downward.
								returnList.Insert(0, pdo);
								numLines = numLines + pdo.Lines;
								if (numLines >= count)
								{
									break;
								}
							}
						}
					}
				}
			}

			Monitor.Exit(m_protocolDataList);
			return returnList;
		}

		//---------------------------------------------------------------------
		public List<ProtocolDataObject> GetPdosFromCenter(int centerPdoIndex, int maxLines)
		{
			if (this.CurSize == 0) { return null; }
			Monitor.Enter(m_protocolDataList);

			int numLines;
			int index;

			//get up to half the max lines mini vector from the center pdo
			//if total lines are less than max lines
			//then top off with bottom lines
			//merge the lists

			//From Center up
			List<ProtocolDataObject> topVector = new List<ProtocolDataObject>();
			numLines = 0;
			index = centerPdoIndex;
			if (centerPdoIndex >= 0)
			{
				for (int i = centerPdoIndex; i >= 0; i--)
				{
					ProtocolDataObject pdo = (ProtocolDataObject)m_protocolDataList[i];
					if (pdo != null)
					{
						if (CheckFilter(pdo))
						{
							topVector.Add(pdo);
							numLines = numLines + pdo.Lines;
							if (numLines >= maxLines)
							{
								break;
							}
						}
					}
				}
			}

			//From Center down
			List<ProtocolDataObject> bottomVector = new List<ProtocolDataObject>();
			numLines = 0;
			index = centerPdoIndex + 1;
			if (index < m_protocolDataList.Count)
			{
				for (int i = index; i < m_protocolDataList.Count; i++)
				{
					ProtocolDataObject pdo = (ProtocolDataObject)m_protocolDataList[i];
					if (pdo != null)
					{
						if (CheckFilter(pdo))
						{
							bottomVector.Add(pdo);
							numLines = numLines + pdo.Lines;
							if (numLines >= maxLines)
							{
								break;
							}
						}
					}
				}
			}

			List<ProtocolDataObject> mergedVector = new List<ProtocolDataObject>();

			//Go through both vectors, starting from the outside, till they are equal amounts, or you run out of a vector
			//take half of the max lines size from each vector, see which one has less total lines, then the other can get the rest of the lines
			int halfLineCount = maxLines / 2;

			//if topVector and bottomVector both have more lines than halfLineCount
			// remove from both
			if ((topVector.Count >= halfLineCount) && (bottomVector.Count >= halfLineCount))
			{
				topVector.RemoveRange(halfLineCount, topVector.Count - halfLineCount);
				bottomVector.RemoveRange(halfLineCount, bottomVector.Count - halfLineCount);
			}
			else if (bottomVector.Count + topVector.Count > maxLines)
			{
				int diffPdo = topVector.Count - maxLines;
				int topStart;
				int bottomStart;
				//find out which needs changed
				if (topVector.Count < halfLineCount)
				{
					//bottom needs change
					bottomStart = bottomVector.Count + diffPdo;
					bottomVector.RemoveRange(bottomVector.Count - bottomStart, bottomStart);
				}
				else
				{
					//top needs change
					topStart = bottomVector.Count + diffPdo;
					topVector.RemoveRange(topVector.Count - topStart, topStart);
				}
			}
			// topVector runs from the center outward in descending index order. Inserting each at
			// the front reverses it, so the merged list ascends through the center and on into
			// bottomVector.
			for (int i = 0; i < topVector.Count; i++)
			{
				mergedVector.Insert(0, topVector[i]);
			}
			for (int i = 0; i < bottomVector.Count; i++)
			{
				mergedVector.Add(bottomVector[i]);
			}

			Monitor.Exit(m_protocolDataList);
			return mergedVector;

		}
		//-------------------------------------------------------------
		//finds length of lines in between the two indexes(inclusive)

		public int getLineCount(int pdoIndexStart, int pdoIndexEnd)
		{
			if (pdoIndexStart == pdoIndexEnd || pdoIndexStart == -1 || pdoIndexEnd == -1)
			{
				return 0;
			}
			Monitor.Enter(m_protocolDataList);
			int lineCount = 0;
			for (int i = pdoIndexStart; i < pdoIndexEnd; ++i)
			{
				lineCount = lineCount + m_protocolDataList[i].Lines;
			}
			Monitor.Exit(m_protocolDataList);
			return lineCount;
		}


		//---------------------------------------------------------------------
		public void AddDeviceFilterOb(DALLEVIKBaseObject dallevikOb)
		{
			Monitor.Enter(deviceFilterObjects);
			deviceFilterObjects.Add(dallevikOb);
			Monitor.Exit(deviceFilterObjects);
			UpdateMaxVisiblePdos();
			if (ProtocolDeviceFilterChangedEvent != null)
			{
				ProtocolDeviceFilterChangedEvent(this);
			}
		}
		//---------------------------------------------------------------------
		public void RemoveDeviceFilterOb(DALLEVIKBaseObject dallevikOb)
		{
			Monitor.Enter(deviceFilterObjects);
			deviceFilterObjects.Remove(dallevikOb);
			Monitor.Exit(deviceFilterObjects);
			UpdateMaxVisiblePdos();
			if (ProtocolDeviceFilterChangedEvent != null)
			{
				ProtocolDeviceFilterChangedEvent(this);
			}
		}
		//---------------------------------------------------------------------
		public void RemoveAllDeviceFilterOb()
		{
			Monitor.Enter(deviceFilterObjects);
			int count = deviceFilterObjects.Count;
			deviceFilterObjects.RemoveRange(0, count);
			Monitor.Exit(deviceFilterObjects);
			UpdateMaxVisiblePdos();
			if (ProtocolDeviceFilterChangedEvent != null)
			{
				ProtocolDeviceFilterChangedEvent(this);
			}
		}
		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDeviceFiltered(DALLEVIKBaseObject dallevikOb)
		{
			IntPtr filteredObjHandle;
			if (dallevikOb == null)
			{
				return false;
			}
			Monitor.Enter(deviceFilterObjects);
			for (int i = 0; i < deviceFilterObjects.Count; ++i)
			{
				filteredObjHandle = dallevikOb.getHandle();
                if (deviceFilterObjects[i].getHandle() == filteredObjHandle)
				{
					Monitor.Exit(deviceFilterObjects);
					return true;
				}
			}
			Monitor.Exit(deviceFilterObjects);
			return false;
		}
		//---------------------------------------------------------------------
		public void SetDefaultFilter()
		{
			UpdateDiagIdMask(SCLDIAG_ID.MMI, true);
			UpdateDiagIdMask(SCLDIAG_ID.USER, true);
			UpdateDiagIdMask(SCLDIAG_ID.APPL, true);
			UpdateDiagIdMask(SCLDIAG_ID.TPRT, false);
			UpdateDiagIdMask(SCLDIAG_ID.LINK, false);
			UpdateDiagIdMask(SCLDIAG_ID.PHYS, false);
			UpdateDiagIdMask(SCLDIAG_ID.ERROR, true);
			UpdateDiagIdMask(SCLDIAG_ID.TIMESTAMP, true);
			UpdateDiagIdMask(SCLDIAG_ID.STATIC_DATA, true);
			UpdateDiagIdMask(SCLDIAG_ID.STATIC_HDRS, true);
			UpdateDiagIdMask(SCLDIAG_ID.EVENT_DATA , true);
			UpdateDiagIdMask(SCLDIAG_ID.EVENT_HDRS, true);
			UpdateDiagIdMask(SCLDIAG_ID.CYCLIC_DATA, true);
			UpdateDiagIdMask(SCLDIAG_ID.CYCLIC_HDRS, true);
			UpdateDiagIdMask(SCLDIAG_ID.SECURITY_DATA, true);
			UpdateDiagIdMask(SCLDIAG_ID.SECURITY_HDRS, true);
			UpdateDiagIdMask(SCLDIAG_ID.OPC, false);
            UpdateDiagIdMask(SCLDIAG_ID.TARGET, true);
		}

		//---------------------------------------------------------------------
		//internal methods to fire the events from within the dll instance
		//---------------------------------------------------------------------
		internal void fireProtocolDataReadyEvent(ProtocolBuffer buf)
		{
			if (ProtocolDataReadyEvent != null)
			{
				ProtocolDataReadyEvent(buf);
			}
		}
		//---------------------------------------------------------------------
		internal void fireProtocolFilterChangedEvent(ProtocolBuffer buf)
		{
			if (ProtocolFilterChangedEvent != null)
			{
				ProtocolFilterChangedEvent(buf);
			}
		}
		//---------------------------------------------------------------------
		internal void fireProtocolDeviceFilterChangedEvent(ProtocolBuffer buf)
		{
			UpdateMaxVisiblePdos();
			if (ProtocolDeviceFilterChangedEvent != null)
			{
				ProtocolDeviceFilterChangedEvent(buf);
			}
		}
		//---------------------------------------------------------------------
		internal void fireProtocolBufferClearedEvent(ProtocolBuffer buf)
		{
			UpdateMaxVisiblePdos();
			if (ProtocolBufferClearedEvent != null)
			{
				ProtocolBufferClearedEvent(buf);
			}
		}
		//---------------------------------------------------------------------
		//---------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsStringInString (string str, string searchStr, [MarshalAs(UnmanagedType.U1)]bool matchCase) 
		{
			if (matchCase == true) 
			{
				// Do case sensitive search
				if (str.Contains(searchStr) == true) 
				{
					return true;
				}
			}
			else 
			{
				// Do case insensitive search
				if (str.ToUpper().Contains(searchStr.ToUpper()) == true) 
				{
					return true;
				}
			}
			return false;
		}
		
	} // end class
} // end namespace
