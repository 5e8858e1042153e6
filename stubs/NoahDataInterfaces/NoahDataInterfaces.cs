// Stand-in for NoahDataInterfaces of the HIMSA Noah 3 SDK (the host of the inoah4db plug-in): the interfaces through
// which the Noah 3 host calls a database plug-in. Only the members that 016 inoah4db implements.
using System;
using NoahDataObjects;
using Action = NoahDataObjects.Action;

namespace NoahDataInterfaces {

	/// <summary>The host's clients, users, sessions and actions.</summary>
	public interface INoahDatabase {
		void GetClient(int clientID, out Client client);
		void GetClientSetup(int clientID, int moduleID, out byte[] setupData);
		void DeleteClientSetup(int clientID, int moduleID);
		void PutClientSetup(int clientID, int moduleID, byte[] setupData);
		void QueryClient(Client queryClient, ref Client[] clients);
		void PutClient(ref Client client);
		void QueryClientCount(Client queryClient, out int count);
		void GetUser(int id, out User user);
		void GetUserSetup(int userID, int moduleID, out byte[] setupData);
		void DeleteUserSetup(int userID, int moduleID);
		void PutUserSetup(int userID, int moduleID, byte[] setupData);
		void PutAction(ref Action action, byte[] publicData, byte[] privateData);
		void DeleteAction(int actionID);
		void GetActionData(int actionID, out byte[] publicData, out byte[] privateData);
		void GetActions(int sessionID, ref Action[] actions);
		void GetActionReferences(int actionID, out int[] actionReferences);
		void DeleteActionReferences(int actionID);
		void PutActionReferences(int actionID, int[] actionReferences);
		void GetActionCollectionCount(int moduleID, out int count);
		void GetActionCollection(int moduleID, ref Action[] actions);
		void PutSession(ref Session session);
		void GetSessions(int clientID, ref Session[] sessions);
		void DeleteSession(int sessionID);
	}

	/// <summary>The host's hearing-instrument products.</summary>
	public interface IProductDatabase {
		void DeleteProduct(long productID);
		void DeleteProductReferences(int actionID);
		void DeleteProducts(short manufacturerID);
		void GetProductCount(short manufacturerID, short productCategoryID, out int count);
		void GetProductData(int productID, out byte[] publicData, out byte[] privateData);
		void GetProductReferences(int actionID, out int[] productReferences);
		void GetProducts(short manufacturerIDs, short productCategoryIDs, ref Product[] products);
		void PutProductReferences(int actionID, int[] productReferences);
		void PutProducts(Product[] products);
	}

	/// <summary>The host's actions not bound to a client (eTONA), and preferences.</summary>
	public interface IeTONADatabase {
		void DeleteProductUnBoundReferences(int actionID);
		void DeleteUnBoundAction(int actionID);
		void DeleteUnBoundActionReferences(int actionID);
		void GetNoahUserIDList(out int[] userIDs);
		void GetPreference(int id, out byte[] preference);
		void GetProductUnBoundReferences(int actionID, out int[] productReferences);
		void GetSpecificActionsForClient(int clientID, int sessionID, int[] actionsIDs, out Action[] actions);
		void GetUnBoundAction(int ActionID, out UnBoundAction action);
		void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData);
		void GetUnBoundActionIDs(DateTime startDate, DateTime endDate, out int[] actionIDs);
		void GetUnBoundActionReferences(int actionID, out int[] actionReferences);
		void GetUnBoundActions(int[] actionIDs, out UnBoundAction[] unboundActions);
		void PutProductUnBoundReferences(int actionID, int[] productReferences);
		void PutUnBoundAction(ref UnBoundAction action, byte[] publicData, byte[] privateData);
		void PutUnBoundActionReferences(int actionID, int[] actionReferences);
		void SetPreference(int id, byte[] preference, bool bAllowUpdate);
	}
}
