/*
 * Holds a parent object, a simulation database and a numeric point type, all set once by the
 * constructor and then exposed read-only. The Browsable attributes hide the parent, the database
 * and the type list from property grids, while Type shows under Configuration Settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DALLEVIK.SCL
{
	public class DALLEVIKDataType
	{
	
		private DALLEVIKBaseObject _parent;
		private DALLEVIKSimDataBase _db;
		private short _type;

		public DALLEVIKDataType( DALLEVIKBaseObject parent, DALLEVIKSimDataBase db, short type )
		{
			_parent = parent;
			_db = db;
			_type = type;
		}

		///<Summary>
		///Parent of this object
		///</Summary>
		[Browsable(false)]
		public DALLEVIKBaseObject Parent
		{
			get
			{
				return _parent;
			}
		}

		///<Summary>
		///Database object this object is owned by (and gets data from)
		///</Summary>
		[Browsable(false)]
		public DALLEVIKSimDataBase Database
		{
			get
			{
				return _db;
			}
		}

		[Browsable(false)]
		public List<short> Types
		{
			get
			{
				// Each get builds a new one-element list, so a caller that edits the returned list
				// never changes _type.
				List<short> retList = new List<short>();
				retList.Add( _type );
				return retList; 
			}
		}

		[Description("Numeric value of the point type")]
		[Category("Configuration Settings")]
		public short Type
		{
			get
			{
				return _type;
			}
		}
	}
}
