using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NOAHErrorLib;
using NoahDataObjects;
using NoahDataInterfaces;
using Action = NoahDataObjects.Action;

namespace inoah4dbInterface {

	/// <summary>
	/// This class implements the IeTONADatabase interface.
	/// </summary>
	public class inoah4ManagedEtonaDatabase : IeTONADatabase, IDisposable {

		/// <summary>
		/// Every member of this class is a no-op. Getters hand back empty arrays or null, and the
		/// put, delete and set methods store nothing.
		/// </summary>
		public inoah4ManagedEtonaDatabase() {}

		public void Dispose() {}

		public void DeleteProductUnBoundReferences(int actionID) {}

		public void DeleteUnBoundAction(int actionID) {}

		public void DeleteUnBoundActionReferences(int actionID) {}

		public void GetNoahUserIDList(out int[] userIDs) {
			userIDs = new int[0];
		}

		public void GetPreference(int id, out byte[] preference) {
			preference = new byte[0];
		}

		public void GetProductUnBoundReferences(int actionID, out int[] productReferences) {
			productReferences = new int[0];
		}

		public void GetSpecificActionsForClient(int clientID, int sessionID,
			int[] actionsIDs, out Action[] actions) {
			actions = new Action[0];
		}

		public void GetUnBoundAction(int ActionID, out UnBoundAction action) {
			// Unlike the array getters, this method and GetUnBoundActions yield null rather than
			// an empty result, so callers must test for null.
			action = null;
		}

		public void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData) {
			publicData = new byte[0];
			privateData = new byte[0];
		}

		public void GetUnBoundActionIDs(DateTime startDate, DateTime endDate,
			out int[] actionIDs) {
			actionIDs = new int[0];
		}

		public void GetUnBoundActionReferences(int actionID, out int[] actionReferences) {
			actionReferences = new int[0];
		}

		public void GetUnBoundActions(int[] actionIDs,
			out UnBoundAction[] unboundActions) {
			actionIDs = new int[0];
			unboundActions = null;
		}

		public void PutProductUnBoundReferences(int actionID, int[] productReferences) {}

		public void PutUnBoundAction(ref UnBoundAction action, byte[] publicData, byte[] privateData) {}

		public void PutUnBoundActionReferences(int actionID, int[] actionReferences) {}

		public void SetPreference(int id, byte[] preference, bool bAllowUpdate) {}
	}

	/// <summary>
	/// This class implements the IProductDatabase interface.
	/// </summary>
	public class inoah4ManagedProductDatabase : IProductDatabase, IDisposable {

		/// <summary>
		/// Every member is a no-op here as well. Counts are zero, data arrays are empty, and
		/// GetProducts leaves the caller's array as it was passed in.
		/// </summary>
		public inoah4ManagedProductDatabase() {}

		public void Dispose() {}

		public void DeleteProduct(long productID) {}

		public void DeleteProductReferences(int actionID) {}

		public void DeleteProducts(short manufacturerID) {}

		public void GetProductCount(short manufacturerID, short productCategoryID, out int count) {
			count = 0;
		}

		public void GetProductData(int productID, out byte[] publicData, out byte[] privateData) {
			publicData = new byte[0];
			privateData = new byte[0];
		}

		public void GetProductReferences(int actionID, out int[] productReferences) {
			productReferences = new int[0];
		}

		public void GetProducts(short manufacturerIDs, short productCategoryIDs,
			ref Product[] products) {}

		public void PutProductReferences(int actionID, int[] productReferences) {
			productReferences = new int[0];
		}

		public void PutProducts(Product[] products) {}
	}


	/// <summary>
	/// This class implements the INoahDatabase interface by wrapping the
	/// GARSAVIKDatenmanager class.
	/// </summary>
	public class inoah4ManagedDatabase : INoahDatabase, IDisposable{
		private Client m_Client;
		private User m_User;
		private GARSAVIKDatenmanager m_Datenmanager;
		/// <summary>
		/// Holds NOAH_no_error. Each wrapper below compares the GARSAVIKDatenmanager return code
		/// against it and throws NoahDatabaseException for anything else.
		/// </summary>
		private NOAHErrorType m_NOAHOK;

		public inoah4ManagedDatabase(){
			//Test dependence
			TestDependence();

			m_Client = new Client();
			// -1 means no client has been loaded yet. GetClient treats it as a sentinel both for
			// its argument and for this cached client.
			m_Client.ID = -1;
			m_User = new User();
			// Owned by this instance and closed in Dispose.
			m_Datenmanager = new GARSAVIKDatenmanager();
			m_NOAHOK = NOAHErrorType.NOAH_no_error;
		}//inoah4ManagedDatabase

		private void TestDependence(){
		}//TestDependence

		public void Dispose(){
			m_Datenmanager.Close();
		}//Dispose

		/// <summary>
		/// Shows a message box for every exception before anything else, including ones that are
		/// rethrown afterwards. A COMException found as the inner exception becomes a
		/// NoahDatabaseException that carries its HRESULT as the Noah error code. In every other
		/// case it returns false, so the caller rethrows the original with "throw;" and keeps its
		/// stack trace. It never returns true.
		/// </summary>
		public bool HandleException(Exception ex){
			MessageBox.Show(null, "Exception occured", "INFO: inoah4db.dll");

			COMException comex = ex.InnerException as COMException;
			if (comex != null) {
				int hResult = comex.ErrorCode;
				NOAHErrorType errorcode = (NOAHErrorType) hResult;
				throw new NoahDatabaseException(errorcode);
			}//if

			return false;
		}//HandleException

		//--- inherited from interface NoahDataInterfaces.INoahDatabase -------------

		//Name		: GetClient
		//Purpose	: This function retrieves a client from the database
		//Parameter	: 
		//		clientID:	the id of the client to retrieve
		//		client:		the retrieved client!
		public void GetClient(int clientID, out Client client){
			// Passing -1 skips the lookup and returns the client left by the last successful call.
			if(clientID != -1){
				NOAHErrorType ret = m_NOAHOK;
				
				try {
					// Every caller receives this same m_Client instance, not a copy.
					ret = m_Datenmanager.GetClient(clientID, m_Client);
				}catch (Exception ex){
					if(!this.HandleException(ex))
						throw;
				}//try-catch
				if(ret != m_NOAHOK)
					throw new NoahDatabaseException(ret);
			}//if

			// Reached with -1 when -1 was passed before any client was loaded, or when the lookup
			// left the cached client without an ID.
			if(m_Client.ID == -1)
				throw new NoahDatabaseException(NOAHErrorType.NOAH_db_invalid_id);
			
			//write the result to the given param
			client = m_Client;
		}//GetClient

		public void GetClientSetup(int clientID, int moduleID, out byte[] setupData){
			// The wrappers below share one pattern: exceptions go through HandleException, and a
			// return code other than m_NOAHOK is thrown as NoahDatabaseException.
			NOAHErrorType ret = m_NOAHOK;
			// The out parameter is assigned up front because the compiler sees that the catch
			// block can fall through without the call having set it.
			setupData = null;
			try {
				ret = m_Datenmanager.GetClientSetup(clientID,moduleID, out setupData);
			}//try
			catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//GetClientSetup


		public void DeleteClientSetup(int clientID, int moduleID){
			NOAHErrorType ret = m_NOAHOK;
			try {
				ret = m_Datenmanager.DeleteClientSetup(clientID, moduleID);
			}//try
			catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//DeleteClientSetup


		public void PutClientSetup(int clientID, int moduleID, byte[] setupData){
			NOAHErrorType ret = m_NOAHOK;
			try {
				ret = m_Datenmanager.PutClientSetup(clientID, moduleID, setupData);
			}//try
			catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//PutClientSetup


		//----

		//Name		: QueryClient
		//Purpose	: Returns an client according to the queryclient
		public void QueryClient(Client queryClient, ref Client[] clients){
			// Querying clients is not supported; this always throws NOAH_func.
			throw new NoahDatabaseException(NOAHErrorType.NOAH_func);
		}//QueryClient


		//Name		: PutClient
		//Purpose	: Puts a client into the database
		public void PutClient(ref Client client){
			// Storing clients is refused the same way.
			throw new NoahDatabaseException(NOAHErrorType.NOAH_func);
		}//PutClient


		//Name		: QueryClientCount
		//Purpose	: Queries the count of clients in the database
		public void QueryClientCount(Client queryClient, out int count){
			// Reports one client whatever the query holds.
			count = 1;
		}//QueryClientCount

		//Name		: GetUser
		//Purpose	: Get the user from the id
		public void GetUser(int id, out User user){

			NOAHErrorType ret = m_NOAHOK;
			try{
				// As with GetClient, every caller receives the same m_User instance.
				ret = m_Datenmanager.GetUser(id,m_User);
			}catch (Exception ex){
				if(!this.HandleException(ex))
					throw;
			}//try-catch
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);

			user = m_User;
		}//GetUser


		//Name		: GetUserSetup
		//Purpose	: Get the setup of the user
		public void GetUserSetup(int userID, int moduleID, out byte[] setupData){
			NOAHErrorType ret = m_NOAHOK;
			setupData = null;

			try {
				ret = m_Datenmanager.GetUserSetup(userID, moduleID, out setupData);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//GetUserSetup

		//Name		: DeleteUserSetup
		//Purpose	: Deletes the setup of the user
		public void DeleteUserSetup(int userID, int moduleID){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.DeleteUserSetup(userID, moduleID);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//DeleteUserSetup

		//Name		: PutUserSetup
		//Purpose	: Puts the setup of the user
		public void PutUserSetup(int userID, int moduleID, byte[] setupData){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.PutUserSetup(userID, moduleID, setupData);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//PutUserSetup

		//Name		: PutAction
		//Purpose	: Puts a action in the database
		public void PutAction(ref Action action, byte[] publicData, byte[] privateData){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.PutAction(ref action, publicData, privateData);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//PutAction

		//Name		: DeleteAction
		//Purpose	: Deletes the action from the database
		public void DeleteAction(int actionID){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.DeleteAction(actionID);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//DeleteAction

		//Name		: GetActionData
		//Purpose	: Return the data of the action
		public void GetActionData(int actionID, out byte[] publicData, out byte[] privateData){
			NOAHErrorType ret = m_NOAHOK;
			publicData = null;
			privateData = null;

			try {
				ret = m_Datenmanager.GetActionData(actionID, out publicData,out privateData);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//GetActionData

		//Name		: GetActions
		//Purpose	: Returns all actions from a sessionID
		public void GetActions(int sessionID, ref Action[] actions){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.GetActions(sessionID, ref actions);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//GetActions

		//Name		: GetActionReferences
		//Purpose	: Returns the actionreferences from a action
		public void GetActionReferences(int actionID, out int[] actionReferences){
			NOAHErrorType ret = m_NOAHOK;
			actionReferences = null;

			try {
				ret = m_Datenmanager.GetActionReferences(actionID, out actionReferences);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//GetActionReferences

		//Name		: DeleteActionReferences
		//Purpose	: Deletes the references from the database
		public void DeleteActionReferences(int actionID){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.DeleteActionReferences(actionID);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//DeleteActionReferences


		//Name		: PutActionReferences
		//Purpose	: Puts the actionreferences to an action
		public void PutActionReferences(int actionID, int[] actionReferences){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.PutActionReferences(actionID, actionReferences);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//PutActionReferences

		//Name		: GetActionCollectionCount
		//Purpose	: Get the count of a action collection
		public void GetActionCollectionCount(int moduleID, out int count){
			// Reports a count of one while GetActionCollection hands back null, so the two do not
			// agree.
			count = 1;
		}//GetActionCollectionCount

		//Name		: GetActionCollection
		//Purpose	: Returns all actions of a fixed type
		public void GetActionCollection(int moduleID, ref Action[] actions){
			actions = null;
		}//GetActionCollection

		//Name		: PutSession
		//Purpose	: Puts a session to the database
		public void PutSession(ref Session session){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.PutSession(ref session);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch
			
			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//PutSession

		//Name		: GetSessions
		//Purpose	: Get all sessions of a client
		public void GetSessions(int clientID, ref Session[] sessions){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.GetSessions(clientID, ref sessions);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//GetSessions

		//Name		: DeleteSession
		//Purpose	: Delete a session
		public void DeleteSession(int sessionID){
			NOAHErrorType ret = m_NOAHOK;

			try {
				ret = m_Datenmanager.DeleteSession(sessionID);
			}catch (Exception ex){
				if(!HandleException(ex))
					throw;
			}//try-catch

			if(ret != m_NOAHOK)
				throw new NoahDatabaseException(ret);
		}//DeleteSession

	}//class inoah4ManagedDatabase
}//namespace inoah4dbInterface
