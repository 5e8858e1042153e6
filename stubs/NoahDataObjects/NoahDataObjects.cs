// Stand-in for NoahDataObjects of the HIMSA Noah 3 SDK (the host of the inoah4db plug-in): the records that the
// host and a Noah 3 database hand each other. Only the members that 016 inoah4db uses.
using System;

namespace NoahDataObjects {

	public class Client {
		public int ID;
		public string ClientNo;
		public DateTime CreateDate;
		public string CreatedBy;
		public string FirstName;
		public string LastName;
		public string MiddleName;
		public short Gender;
		public DateTime BirthDate;
		public string Address1;
		public string Address2;
		public string Province;
		public string PostalCode;
		public string City;
		public string HomeTelephone;
		public string WorkTelephone;
		public string Physician;
		public string Referral;
		public string Insurance1;
		public string Insurance2;
		public int SessionCount;
	}

	public class User {
		public int ID;
		public string UserInitials;
		public string UserName;
		public DateTime CreateDate;
	}

	public class Session {
		public int ID;
		public int ActionCount;
		public int ClientID;
		public DateTime CreateDate;
	}

	public class Action {
		public int ID;
		public int ModuleID;
		public int SessionID;
		public int UserID;
		public short DataFmtExt;
		public short DataFmtStd;
		public short DataTypeCode;
		public short DeviceType;
		public bool Hidden;
		public bool Removed;
		public string UserInitials;
		public string Description;
		public DateTime CreateDate;
		public DateTime LastModifiedDate;
		public DateTime ActionGroup;
	}

	public class Product {}

	public class UnBoundAction {}
}
