// Stand-in for NOAHErrorLib of the HIMSA Noah 3 SDK (the host of the inoah4db plug-in): the error codes and the
// exception that a Noah 3 database hands back to its host. Only the members that 016 inoah4db uses.
using System;

namespace NOAHErrorLib {

	/// <summary>Noah 3 database error codes; the plug-in uses two naming styles, the second names the first's codes.</summary>
	public enum NOAHErrorType {
		NOAH_no_error = 0,
		NOAH_func,
		NOAH_db_invalid_id,
		NOAH_ERROR_RW_INTERFACE_INITIALIZATION_FAILED,
		NOAH_ERROR_RW_INTERFACE_NOT_CONNECTED,
		NOAH_ERROR_CLIENT_NOT_FOUND,
		NOAH_ERROR_USER_NOT_FOUND,
		NOAH_ERROR_ACTION_CANT_OPEN_READONLY,
		NOAH_ERROR_INNER_PARMETERS,
		NOAH_ERROR_SESSION_TABLE_CANT_OPEN_WRITEABLE,
		NOAH_ERROR_SETUP_CLIENT_TABLE_BAD_ACCESS,
		NOAH_ERROR_OK = NOAH_no_error,
	}

	/// <summary>What a Noah 3 database throws to its host: the message is the error's name, HResult its code.</summary>
	public class NoahDatabaseException : Exception {
		public NoahDatabaseException(NOAHErrorType errorType) : base(errorType.ToString()) {
			HResult = (int)errorType;
		}
	}
}
