/*
 * Reads a tab-separated catalog file and sorts record names, by field count and field content,
 * into collections of units, properties, proxies, nodes, types and code sheets, while keeping
 * every record in m_Items under its name. The constructor must run Load first, because the Is*
 * lookups, ParseNodeItem and ParseUnitItem all read what Load filled. GetTypeOfItem, LowerBounds
 * and UpperBounds classify a name and find what it contains and what contains it. SubTree walks
 * containment recursively, using m_sPathItems as a shared path stack. CheckTopology and
 * IsHomogenous validate the loaded structure and record bad names in m_Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cliext;
using Microsoft.VisualC.StlClr;

namespace lorvoRa
{
	/// <summary>
	/// Part of structure underlying GARSAVIK catalog:
	/// Populate unit, property, node sets;
	/// Populate hash-set with proper item set.
	/// </summary>
	public sealed class Catalog : IDisposable
	{
		/// <summary>
		/// Shared path stack for SubTree: each recursive level that records its item pops it again
		/// before returning, and Reset clears it between walks.
		/// </summary>
		internal ad m_sPathItems;

		private string m_sName;
		private string m_sFile;

		/// <summary>
		/// Names from three-field lines; IsUnit looks names up here.
		/// </summary>
		private ai m_Units;
		/// <summary>
		/// Names from four- or five-field lines whose third field starts with '@' but whose second
		/// character is not 'a'.
		/// </summary>
		private ai m_Props;
		/// <summary>
		/// Names taken from before the '=' on one-field lines such as Branches=A,B.
		/// </summary>
		private ai m_Nodes;
		/// <summary>
		/// Shared empty result returned by ParseNodeItem and ParseUnitItem when no matching record
		/// exists; nothing in this class adds to it, so callers must not either.
		/// </summary>
		private ai m_Empty;
		/// <summary>
		/// Names of two-field lines that pass IsType.
		/// </summary>
		private ai m_Types;
		/// <summary>
		/// Holds sheet names taken from a record's second field, not record names.
		/// </summary>
		private ai m_Codes;
		private ai m_Proxy;
		/// <summary>
		/// Receives names seen twice within one category, names that are both unit and property,
		/// and names whose code sheet repeats; any entry makes Load and CheckTopology fail.
		/// </summary>
		private ai m_Mixed;
		/// <summary>
		/// Receives names from lines with six or more fields and names that fail CheckTopology or
		/// IsHomogenous.
		/// </summary>
		private ai m_Error;

		/// <summary>
		/// Both stay at tick 0 unless ExtractHeader finds a header whose digit groups are valid.
		/// </summary>
		private DateTime m_MinVersion;
		private DateTime m_MaxVersion;

		public DateTime MinorVersion
		{
			get { return m_MinVersion; }
			private set { m_MinVersion = value; }
		}

		public DateTime MajorVersion
		{
			get { return m_MaxVersion; }
			private set { m_MaxVersion = value; }
		}

		public enum ItemType
		{
			PropNode = 6,
			PurePropNode = 5,
			PureProp = 4, 
			UnitNode = 3,
			PureUnitNode = 2,
			PureUnit = 1,
			ZeroItem = 0
		};

		public enum View
		{
			Limited = 4,
			Modest = 3,
			Competent = 2,
			Expert = 1,
			Developer = 0
		};

		public enum Scale
		{
			Absolute = 5,
			Ratio = 4,
			Interval = 3,
			Ordinal = 2, 
			Nominal = 1,
			Undefined = 0
		};

		/// <summary>
		/// Every record with at least one field, keyed by its simplified name and holding all its
		/// fields; CheckTopology allows at most two records per name, so lookups walk an
		/// equal_range.
		/// </summary>
		private aq m_Items;

		/// <summary>
		/// Constructor:
		/// zero fields;
		/// open catalog;
		/// load unit and property items;
		/// show items.
		/// </summary>
		/// <param name="sCatalog">Pass in catalog file name</param>
		public Catalog(string sCatalog)
		{
			m_sPathItems = null; 
			m_sFile = sCatalog;
			m_Items = null;
			m_Empty = new ai();
			m_Items = new aq();
			m_Nodes = new ai();
			m_Units = new ai();
			m_Props = new ai();
			m_Types = new ai();
			m_Codes = new ai();			// keep track of code list sheets
			m_Mixed = new ai();			// keep track of items both unit and property
			m_Error = new ai();			// bullshit storage
			m_Proxy = new ai();			// to complement variable class
			m_sPathItems = new ad();
			// Load fills every collection that the Is* lookups and Show read, so it has to run
			// before Show.
			Load();
			Show();
		}

		private void ReleaseItems()
		{
			if (m_Nodes != null) (m_Nodes as IDisposable).Dispose();
			if (m_Units != null) (m_Units as IDisposable).Dispose();
			if (m_Props != null) (m_Props as IDisposable).Dispose();
			if (m_Mixed != null) (m_Mixed as IDisposable).Dispose();
			if (m_Error != null) (m_Error as IDisposable).Dispose();
			if (m_Types != null) (m_Types as IDisposable).Dispose();
			if (m_Codes != null) (m_Codes as IDisposable).Dispose();		// terminate code list sheets and associated codes
			if (m_Items != null) (m_Items as IDisposable).Dispose();
			if (m_Proxy != null) (m_Proxy as IDisposable).Dispose();

			if (m_sPathItems != null) (m_sPathItems as IDisposable).Dispose();
		}

		/// <summary>
		/// To create matching pair in overloading / wrapper system
		/// </summary>
		/// <param name="key">item with type to look up</param>
		/// <returns>matching pair with type information</returns>
		public lorvoRa.Stat.Component GetComponent(string key)
		{
			GenericPair<au, au> range = default(GenericPair<au, au>);
			m_Items.equal_range(ref range, key);

			// Skips node definitions (first field containing '=') to reach the first plain record
			// for key; if none remains, the method returns null.
			while (!range.first.equal_to(ref range.second) && range.first._Mynode._Value.second[0].Contains("="))
			{
				au au1 = range.first;
				au1._Mynode = au1._Mynode.next_node();
				au top = au1;
				range.first = top;
			}

			if (range.first.equal_to(ref range.second)) return null;

			string first = range.first._Mynode._Value.second[0];
			string second = range.first._Mynode._Value.second[1];

			// Field 1 must parse as a 64-bit integer or Convert.ToInt64 throws; units are tested
			// first, so a name that is both unit and property becomes an Individual.
			if (IsUnit(first)) return new Stat.Individual(first, Convert.ToInt64(second));
			if (IsProp(first) || IsNull(first)) return new Stat.Variable(first, Convert.ToInt64(second));

			// Names that are neither unit, property nor proxy, such as type or code records, yield
			// null.
			return null;
		}

		/// <summary>
		/// To determine what type of GARSAVIK item SQueryItem is.
		/// </summary>
		/// <param name="SQueryItem">item in question</param>
		/// <returns>item type</returns>
		public ItemType GetTypeOfItem(string SQueryItem)
		{
			// Direct membership is tested first, units before properties, so a name in both counts
			// as a unit.
			if (IsNode(SQueryItem) && IsUnit(SQueryItem)) return ItemType.UnitNode;
			if (!IsNode(SQueryItem) && IsUnit(SQueryItem)) return ItemType.PureUnit;
			if (IsNode(SQueryItem) && IsProp(SQueryItem)) return ItemType.PropNode;
			if (!IsNode(SQueryItem) && IsProp(SQueryItem)) return ItemType.PureProp;

			// For a name that is only a node, its members are examined in iteration order and the
			// first one that is a unit, property or node decides the result; members in none of
			// these are skipped.
			ai DecodeSet = m_Empty;
			if (IsNode(SQueryItem)) DecodeSet = ParseNodeItem(SQueryItem);

			ar it = DecodeSet.begin();
			ar end = DecodeSet.end();
			while (!it.equal_to(ref end))
			{
				string item = it._Mynode._Value;
				if (IsUnit(item))
				{
					return ItemType.PureUnitNode;
				}
				else if (IsProp(item))
				{
					return ItemType.PurePropNode;
				}
				else if (IsNode(item))
				{
					// A nested node passes its own result up unchanged, so node definitions must
					// not form a cycle or this recursion never ends.
					return GetTypeOfItem(item);
				};
				it = ar.op_Increment(ref it);
			};
			// Reached for unknown names and for nodes with no classifiable member.
			return ItemType.ZeroItem;
		}

		private bool IsProp(string[] item)
		{
			// Same property rule Load applies: third field beginning with '@' whose next character
			// is not 'a'; the field needs at least two characters.
			if (item[2][0] == '@' && item[2][1] != 'a') return true;
			return false;
		}

		/// <summary>
		/// To determine if an item is a property.
		/// </summary>
		/// <param name="item">item in question</param>
		/// <returns>true/false</returns>
		public bool IsProp(string item)
		{
			// Membership only: true just for names Load put in m_Props, whatever their records
			// say.
			ai p = m_Props; ar end = p.end(); return !p.find(item).equal_to(ref end);
		}

		private bool IsNode(string[] item)
		{
			return item[0].Contains('=');
		}

		/// <summary>
		/// To determine if an item is a node.
		/// </summary>
		/// <param name="item">item in question</param>
		/// <returns>true/false</returns>
		public bool IsNode(string item)
		{
			ai p = m_Nodes; ar end = p.end(); return !p.find(item).equal_to(ref end);
		}

		private bool IsUnit(string[] item)
		{
			return true;
		}

		/// <summary>
		/// Determines if an item is a unit.
		/// </summary>
		/// <param name="item">item in question</param>
		/// <returns>true/false</returns>
		public bool IsUnit(string item)
		{
			ai p = m_Units; ar end = p.end(); return !p.find(item).equal_to(ref end);
		}

		private bool IsNull(string[] item)
		{
			// Proxy rule from Load: third field beginning with "@a".
			if (item[2][0] == '@' && item[2][1] == 'a') return true;
			return false;
		}

		/// <summary>
		/// Determines if an item is a proxy property (for variables).
		/// </summary>
		/// <param name="item">item in question</param>
		/// <returns>true/false</returns>
		public bool IsNull(string item)
		{
			ai p = m_Proxy; ar end = p.end(); return !p.find(item).equal_to(ref end);
		}

		internal ai GetUnits() { return m_Units; }
		internal ai GetProps() { return m_Props; }
		internal ai GetNodes() { return m_Nodes; }
		
		/// <summary>
		/// Copies each array element into a new collection; Array is passed by ref but never
		/// reassigned.
		/// </summary>
		internal ai ArrayToSet(ref string [] Array)
		{
			ai Set = new ai();
			GenericPair<ar, bool> Pos = default(GenericPair<ar, bool>);
			for (int i = 0; i < Array.Length; i++) Set.insert(ref Pos, Array[i]);
			return Set;
		}

		/// <summary>
		/// Builds a new collection from each element of Units; Units itself is only read.
		/// </summary>
		internal ai SetToSet(ref ai Units)
		{
			ar Vec = default(ar);
			ai Set = new ai();
			ar End = Units.end();
			GenericPair<ar, bool> Pos = default(GenericPair<ar, bool>);
			for (Vec = Units.begin(); !Vec.equal_to(ref End); Vec = ar.op_Increment(ref Vec)) Set.insert(ref Pos, Vec._Mynode._Value);
			return Set;
		}

		/// <summary>
		/// Simple stack cleaner.
		/// </summary>
		internal void Reset()
		{
			// Call before a fresh SubTree walk so an earlier walk's path does not prefix the new
			// paths.
			m_sPathItems.clear();
		}

		/// <summary>
		/// Walks downward from sItem through LowerBounds and adds the contents of m_sPathItems to
		/// tTree at each leaf. With bMixed true, children of every kind go into one collection and
		/// recursion stays mixed; otherwise they go into a list in unit, node, property order and
		/// recursion continues unmixed. bFlag says whether sItem itself is recorded on the path.
		/// </summary>
		internal void SubTree(string sItem, ref bc tTree, bool bMixed, bool bFlag)
		{
			using (ad path = new ad())
			using (ai us = new ai())
			using (ai Nodes = new ai())
			using (ai Units = new ai())
			using (ai Props = new ai())
			{
				ai nodes = Nodes;
				ai units = Units;
				ai props = Props;
				// Fills the three temporaries with what sItem directly contains.
				LowerBounds(sItem, ref nodes, ref units, ref props);

				GenericPair<ar, bool> pos = default(GenericPair<ar, bool>);

				// collect all same level unit matches
				ar it = default(ar);
				ar end = Units.end();
				for (it = Units.begin(); !it.equal_to(ref end); it = ar.op_Increment(ref it))
					if (bMixed) us.insert(ref pos, it._Mynode._Value);
					else path.push_back(it._Mynode._Value);

				end = Nodes.end();
				for (it = Nodes.begin(); !it.equal_to(ref end); it = ar.op_Increment(ref it))
					if (bMixed) us.insert(ref pos, it._Mynode._Value);
					else path.push_back(it._Mynode._Value);

				end = Props.end();
				for (it = Props.begin(); !it.equal_to(ref end); it = ar.op_Increment(ref it))
					if (bMixed) us.insert(ref pos, it._Mynode._Value);
					else path.push_back(it._Mynode._Value);

				// Records sItem on the shared path; each branch below pops it exactly once before
				// returning, which keeps the stack balanced for the caller. With bFlag false
				// nothing is pushed or popped.
				if (bFlag) m_sPathItems.insert_node(m_sPathItems._Myhead, 1, sItem);

				// recursive portion for mixed case
				if (bMixed)
				{
					// A leaf: the current path goes to tTree, then sItem is popped; the later size
					// check returns so that pop is not repeated.
					if (us.size() == 0 && bFlag) tTree.push_back(m_sPathItems);
					if (us.size() == 0 && bFlag) m_sPathItems.pop_back();

					ar usEnd = us.end();
					for (ar it1 = us.begin(); !it1.equal_to(ref usEnd); it1 = ar.op_Increment(ref it1)) 
						this.SubTree(it1._Mynode._Value, ref tTree, bMixed, true);

					// With children, sItem is popped only after every child has returned, so each
					// child path still starts with it.
					if (us.size() == 0) return;
					if (bFlag == false) return;
					m_sPathItems.pop_back();
					return;
				};

				// this bit controls when the path bottoms out and gets to continue to the next level
				if (path._Mysize == 0 && bFlag) tTree.push_back(m_sPathItems);
				if (path._Mysize == 0 && bFlag) m_sPathItems.pop_back();

				// unit and property recursion section
				aw pathEnd = default(aw);
				// pathEnd is set to the list head, which serves as the end position for the loop.
				pathEnd._Mynode = path._Myhead;
				// A member that LowerBounds put into more than one category appears more than once
				// in path and is walked each time.
				for (aw it2 = path.begin(); !it2.equal_to(ref pathEnd); it2 = aw.op_Increment(ref it2))
					this.SubTree(it2._Mynode._Value, ref tTree, false, true);

				if (path._Mysize == 0) return;
				if (bFlag == false) return;
				m_sPathItems.pop_back();
			}
		}

		/// <summary>
		/// Reads the catalog lines from Module1.go and classifies each by field count; the
		/// categories overlap, so one line can land in several collections.
		/// </summary>
		private bool Load()
		{
			int i, j;
			string s_catalog, t_catalog, Item;
			string[] r_catalog;
			GenericPair<ar, bool> pos = default(GenericPair<ar, bool>);

			// load catalog file
			r_catalog = Module1.go(m_sFile);
			// If Module1.go gives null, nothing is loaded and Load returns false.
			if (r_catalog == null) return false;

			bool fHead = false;

			char[] sep = { '\t' };

			for (i = 0; i < r_catalog.Length; i++)
			{
				t_catalog = r_catalog[i];
				if (1 > t_catalog.Length) continue;

				List<string> Item1 = new List<string>();
				Module1.gq(t_catalog, Item1, sep[0]);

				// The header search stops at the first line ExtractHeader accepts; that line is
				// not skipped and still passes through the classification below.
				if (!fHead) fHead = ExtractHeader(Item1.ToArray());
				// Example: first field "Branches=A,B" gives the name "Branches"; a field without
				// '=' is used as it is.
				Item = CheckIfNode(Item1.ToArray());

				s_catalog = Item;						// s_catalog is simplified as node
				j = Item1.ToArray().Length;				// the boundary cases

				if (1 <= j)
				{
					// Only a one-field line whose field contains '=' defines a node; a name
					// already in m_Nodes goes to m_Mixed instead.
					if (1 == j && Item1.ToArray()[0].Contains('='))
					{
						if (!IsNode(s_catalog))
						{
							m_Nodes.insert(ref pos, s_catalog); 
						} 
						else 
						{
							m_Mixed.insert(ref pos, s_catalog);
						}
					};
					// Two-field lines count as types only when IsType accepts them; other
					// two-field lines are kept only in m_Items.
					if (2 == Item1.ToArray().Length && IsType(Item1.ToArray()))
					{
						ar typesEnd = m_Types.end();
						if (m_Types.find(s_catalog).equal_to(ref typesEnd))
						{
							m_Types.insert(ref pos, s_catalog);
						}
						else
						{
							m_Mixed.insert(ref pos, s_catalog);
						}
					};
					// Every three-field line is taken as a unit whatever its fields hold;
					// ParseUnitItem later reads its third field as the member list.
					if (3 == Item1.ToArray().Length)
					{
						if (!IsUnit(s_catalog))
						{
							m_Units.insert(ref pos, s_catalog);
						}
						else
						{
							m_Mixed.insert(ref pos, s_catalog);
						}
					};

					// The third field decides: an "@a" prefix means proxy, any other '@' prefix
					// means property, anything else puts the name in neither; the field must have
					// at least two characters.
					if (4 == Item1.ToArray().Length || 5 == Item1.ToArray().Length)
					{
						if (Item1.ToArray()[2][0] == '@' && Item1.ToArray()[2][1] == 'a')
						{
							if (!IsNull(s_catalog))
							{
								m_Proxy.insert(ref pos, s_catalog);
							}
							else
							{
								m_Mixed.insert(ref pos, s_catalog);
							}
						}
						if (Item1.ToArray()[2][0] == '@' && Item1.ToArray()[2][1] != 'a')
						{
							if (!IsProp(s_catalog))
							{
								m_Props.insert(ref pos, s_catalog);
							}
							else
							{
								m_Mixed.insert(ref pos, s_catalog);
							}
						}
					};

					// THE CODE LIST SHEETS
					// CHECK LIST SHEET NAME AND INCLUDE PROPERTIES INTO SET
					if (3 <= Item1.ToArray().Length &&  5 >= Item1.ToArray().Length && IsCode(Item1.ToArray()))
					{
						// With three to five fields and an all-digit second field, that field is
						// taken as a code sheet name; a repeated sheet sends the record's name,
						// not the sheet, to m_Mixed.
						string s_sheet = Item1.ToArray()[1];
						ar codesEnd = m_Codes.end();
						if (m_Codes.find(s_sheet).equal_to(ref codesEnd))				// insert code sheet names into set
						{
							m_Codes.insert(ref pos, s_sheet);
						}
						else
						{
							m_Mixed.insert(ref pos, s_catalog);
						}
					};

					// Six or more fields is an error, though the record is still stored in m_Items
					// below.
					if (6 <= Item1.ToArray().Length) m_Error.insert(ref pos, s_catalog);

					// Checked after the inserts above, so a name that was a unit on one line and a
					// property on another lands in m_Mixed.
					if (IsUnit(s_catalog) && IsProp(s_catalog))
						m_Mixed.insert(ref pos, s_catalog);

					// Every record with at least one field is stored, including the header line
					// and error lines.
					m_Items.insert(cliext.impl.ap.make_value(s_catalog, Item1.ToArray()));
				}
			}
			// Errors fail first; otherwise success requires m_Mixed to be empty, so a single
			// repeated node name makes Load return false.
			if (1 <= m_Error.size()) return false;
			if (1 > m_Mixed.size()) return true;
			return false;
		}

		/// <summary>
		/// Prints each record name in m_Items order, then the members of the nodes named Branches
		/// and Glasses; a name without a node record prints nothing, because ParseNodeItem then
		/// returns m_Empty.
		/// </summary>
		private void Show()
		{
			au pp = default(au);
			au ppEnd = default(au);
			ppEnd._Mynode = m_Items._Myhead;
			for (pp._Mynode = m_Items._Myhead._Left; !pp.equal_to(ref ppEnd); pp = au.op_Increment(ref pp))
			{
				System.Console.WriteLine("{0}", pp._Mynode._Value.first);
			};
			ai lnodes = ParseNodeItem("Branches");
			ar lEnd = lnodes.end();
			for (ar ap = lnodes.begin(); !ap.equal_to(ref lEnd); ap = ar.op_Increment(ref ap))
			{
				System.Console.WriteLine(ap._Mynode._Value);
			};
			ai cnodes = ParseNodeItem("Glasses");
			ar cEnd = cnodes.end();
			for (ar ap = cnodes.begin(); !ap.equal_to(ref cEnd); ap = ar.op_Increment(ref ap))
			{
				System.Console.WriteLine(ap._Mynode._Value);
			};
			return;
		}

		private bool IsType(string[] item)
		{
			// The first two fields' lengths must total 15 and the first field must start with
			// "0d"; for example, lengths 5 and 10 pass the first test.
			if (15 != item[1].Length + item[0].Length) return false;
			if (item[0][0] == '0' && item[0][1] == 'd') return true;
			return false;
		}
		
		private bool IsCode(string[] item)
		{
			// Every character of the second field must be a digit; an empty second field passes
			// because the loop never runs.
			foreach (char num in item[1])
			{
				if (!Char.IsDigit(num)) return false;
			};
			return true;
		}

		/// <summary>
		/// Validates the loaded catalog in stages and returns false at the first hard failure;
		/// softer failures go into m_Error, which IsHomogenous then turns into false.
		/// </summary>
		private bool CheckTopology()
		{
			ai Nodes1, Props1, Units1;
			GenericPair<ar, bool> pos = default(GenericPair<ar, bool>);
			au itemsEnd = default(au);
			itemsEnd._Mynode = m_Items._Myhead;
			// to make sure that all items in the lookup table have a name and are unique?
			if (0 != m_Mixed.size()) return false;
			if (0 != m_Error.size()) return false;
			// all composite items are in the database
			ar nodesEnd = m_Nodes.end();
			for (ar it1 = m_Nodes.begin(); !it1.equal_to(ref nodesEnd); it1 = ar.op_Increment(ref it1))
			{
				ai branch = ParseNodeItem(it1._Mynode._Value);
				ar branchEnd = branch.end();
				for (ar it2 = branch.begin(); !it2.equal_to(ref branchEnd); it2 = ar.op_Increment(ref it2))
					if (m_Items.find(it2._Mynode._Value).equal_to(ref itemsEnd)) m_Error.insert(ref pos, it2._Mynode._Value);
			};
			ar unitsEnd = m_Units.end();
			for (ar it1 = m_Units.begin(); !it1.equal_to(ref unitsEnd); it1 = ar.op_Increment(ref it1))
			{
				ai branch = ParseUnitItem(it1._Mynode._Value);
				ar branchEnd = branch.end();
				for (ar it2 = branch.begin(); !it2.equal_to(ref branchEnd); it2 = ar.op_Increment(ref it2))
					if (m_Items.find(it2._Mynode._Value).equal_to(ref itemsEnd)) m_Error.insert(ref pos, it2._Mynode._Value);
			};

			// each item's range is valid
			au it3 = default(au);
			// Visits every record, so a name with two records is checked twice; its records are
			// counted between lower and upper bound, and more than two fails at once.
			for (it3._Mynode = m_Items._Myhead._Left; !it3.equal_to(ref itemsEnd); it3 = au.op_Increment(ref it3))
			{
				string specitem = it3._Mynode._Value.first;
				int j = 0;
				cliext.impl.bh upper = m_Items.upper_bound_node(specitem);
				for (cliext.impl.bh it2 = m_Items.lower_bound_node(specitem); it2 != upper; it2 = it2.next_node()) j++;
				if (j > 2) return false;

				// Proxies skip the shape checks.
				if (!IsNull(specitem))
				{
					Nodes1 = new ai();
					Units1 = new ai();
					Props1 = new ai();
					try
					{
						// Downward rules: unknown names fail; units must contain a property; a
						// unit-like node needs a node or unit below; a pure property must contain
						// no node or unit; a property-like node needs a node or property below.
						switch (LowerBounds(specitem, ref Nodes1, ref Units1, ref Props1))
						{
							case ItemType.ZeroItem:
								m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PureUnit:
							case ItemType.UnitNode:
								if (Props1.size() == 0) m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PureUnitNode:
								if (Nodes1.size() == 0 && Units1.size() == 0)
									m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PureProp:
								if (Nodes1.size() != 0 || Units1.size() != 0)
									m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PurePropNode:
							case ItemType.PropNode:
								if (Nodes1.size() == 0 && Props1.size() == 0)
									m_Error.insert(ref pos, specitem);
								break;
						};
						// Upward rules, reusing the cleared temporaries: a unit may not sit inside
						// a node that is also a property, and every other classified item needs at
						// least one containing node or unit.
						switch (UpperBounds(specitem, ref Nodes1, ref Units1, ref Props1))
						{
							case ItemType.ZeroItem:
								m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PureUnit:
							case ItemType.UnitNode:
								if (Props1.size() != 0)
									m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PureUnitNode:
								if (Nodes1.size() == 0 && Units1.size() == 0)
									m_Error.insert(ref pos, specitem);
								break;
							case ItemType.PureProp:
							case ItemType.PurePropNode:
							case ItemType.PropNode:
								if (Nodes1.size() == 0 && Units1.size() == 0)
									m_Error.insert(ref pos, specitem);
								break;
						};
					}
					finally
					{
						(Props1 as IDisposable).Dispose();
						(Units1 as IDisposable).Dispose();
						(Nodes1 as IDisposable).Dispose();
					}
				};
			};
			// Errors recorded above make IsHomogenous return false immediately.
			return IsHomogenous();
		}

		/// <summary>
		/// Requires each node's members to agree with the node's kind: a property-like node may not
		/// hold a unit-like member, nor the reverse. Example: a PurePropNode listing a PureUnit
		/// puts both names in m_Error and returns false. Members classified as ZeroItem pass either
		/// way.
		/// </summary>
		private bool IsHomogenous()
		{
			GenericPair<ar, bool> pos = default(GenericPair<ar, bool>);
			if (0 < m_Error.size()) return false;
			// unit node items match up between recurse up and down lists (big ouch! but neccessary...)
			ar nodesEnd = m_Nodes.end();
			for (ar it1 = m_Nodes.begin(); !it1.equal_to(ref nodesEnd); it1 = ar.op_Increment(ref it1))
			{
				string testitem = it1._Mynode._Value;
				ai branch = ParseNodeItem(testitem);
				ar branchEnd = branch.end();
				for (ar it2 = branch.begin(); !it2.equal_to(ref branchEnd); it2 = ar.op_Increment(ref it2))
				{
					switch (GetTypeOfItem(it1._Mynode._Value))
					{
						case ItemType.PurePropNode:
						case ItemType.PureProp:
						case ItemType.PropNode:
							switch (GetTypeOfItem(it2._Mynode._Value))
							{
								case ItemType.PureUnitNode:
								case ItemType.PureUnit:
								case ItemType.UnitNode:
									m_Error.insert(ref pos, it1._Mynode._Value);
									m_Error.insert(ref pos, it2._Mynode._Value);
									return false;
							};
							break;
						case ItemType.PureUnitNode:
						case ItemType.PureUnit:
						case ItemType.UnitNode:
							switch (GetTypeOfItem(it2._Mynode._Value))
							{
								case ItemType.PurePropNode:
								case ItemType.PureProp:
								case ItemType.PropNode:
									m_Error.insert(ref pos, it1._Mynode._Value);
									m_Error.insert(ref pos, it2._Mynode._Value);
									return false;
							};
							break;
					};
				};
			};
			return true;
		}

		/// <summary>
		/// Accepts only a line with exactly one field of 32 characters framed by '&lt;' and '&gt;';
		/// the digits at positions 16 to 22 and 24 to 30 become MinorVersion and MajorVersion
		/// through Serialdate.
		/// </summary>
		private bool ExtractHeader(string[] item)
		{
			// Both dates are reset on every call, so lines read before the header leave them at
			// tick 0.
			m_MinVersion = new DateTime(0L);
			m_MaxVersion = new DateTime(0L);
			int i = item.Length;
			for (int n = 0; n < i; n++)
			{
				string s_hdr = item[n];
				if (1 == i && 32 == s_hdr.Length && '<' == s_hdr[0] && s_hdr[31] == '>')
				{
					bool okhigh = true;
					bool oklow = true;
					for (short num = 16; num <= 22; num++)
						if (!Char.IsDigit(s_hdr[num])) okhigh = false;
					for (short num1 = 24; num1 <= 30; num1++)
						if (!Char.IsDigit(s_hdr[num1])) oklow = false;
					// If either group holds a non-digit, the line still counts as the header but
					// both dates stay at tick 0.
					if (okhigh && oklow)
					{
						Serialdate sd, sd1;
						// Each seven-digit group becomes a Serialdate whose year, month and day
						// build the DateTime; an invalid combination makes the DateTime
						// constructor throw.
						sd = new Serialdate(Convert.ToUInt32(s_hdr.Substring(16, 7)));
						sd1 = new Serialdate(Convert.ToUInt32(s_hdr.Substring(24, 7)));
						DateTime breve = new DateTime((int)sd.GetYear(), (int)sd.GetMonth(), (int)sd.GetDay());
						m_MinVersion = breve;
						DateTime brevo = new DateTime((int)sd1.GetYear(), (int)sd1.GetMonth(), (int)sd1.GetDay());
						m_MaxVersion = brevo;
					}
					return true;
				}
			};
			return false;
		}

		private string CheckIfNode(string[] Item)
		{
			string Node;
			if (Item[0].Contains('='))
			{
				Node = Item[0].Substring(0, Item[0].IndexOf('='));
			}
			else
			{
				Node = Item[0];
			};
			return Node;
		}

		/// <summary>
		/// Returns the members of the first record for sQueryNode whose first field contains '='.
		/// Example: in "Branches=A,B" the '=' is at 8 and the length is 12, so Substring(9, 3)
		/// gives "A,B" and the result holds A and B. Splitting is on commas only, so spaces stay
		/// part of member names.
		/// </summary>
		private ai ParseNodeItem(string sQueryNode)
		{
			ai Result;
			GenericPair<au, au> doubin = default(GenericPair<au, au>);
			m_Items.equal_range(ref doubin, sQueryNode);
			while (!doubin.first.equal_to(ref doubin.second))
			{
				if (doubin.first._Mynode._Value.second[0].Contains('=')) break;
				doubin.first._Mynode = doubin.first._Mynode.next_node();
			};
			if (doubin.first.equal_to(ref doubin.second)) return m_Empty;
			string t = doubin.first._Mynode._Value.second[0];
			t = t.Substring(t.IndexOf('=') + 1, t.Length - 1 - t.IndexOf('='));
			char[] sep = { ',' };
			string[] s = t.Split(sep);
			Result = ArrayToSet(ref s);
			return Result;
		}

		/// <summary>
		/// Returns the comma-separated third field of the first record for sQueryUnit whose first
		/// field lacks '='; that record needs at least three fields, as three-field unit lines
		/// have. Returns m_Empty when no such record exists.
		/// </summary>
		private ai ParseUnitItem(string sQueryUnit)
		{
			ai Result;
			GenericPair<au, au> doubin = default(GenericPair<au, au>);
			m_Items.equal_range(ref doubin, sQueryUnit);

			while (!doubin.first.equal_to(ref doubin.second))									// look for topmost non-node record
			{
				if (doubin.first._Mynode._Value.second[0].Contains('=') == false) break;
				doubin.first._Mynode = doubin.first._Mynode.next_node();
			};
			if (doubin.first.equal_to(ref doubin.second)) return m_Empty;
			string t = doubin.first._Mynode._Value.second[2];
			char[] sep = { ',' };
			string[] s = t.Split(sep);
			Result = ArrayToSet(ref s);
			return Result;
		}

		/// <summary>
		/// Clears the three outputs, fills them with what sQueryItem directly contains, and returns
		/// its GetTypeOfItem class.
		/// </summary>
		private ItemType LowerBounds(string sQueryItem, ref ai Nodes, ref ai Units, ref ai Props)
		{
			GenericPair<ar, bool> pos = default(GenericPair<ar, bool>);
			Nodes.clear();
			Units.clear();
			Props.clear();

			if (IsUnit(sQueryItem))
			{
				ai Vars = ParseUnitItem(sQueryItem);
				if (0 < Vars.size())
				{
					ar end = Vars.end();
					for (ar it = Vars.begin(); !it.equal_to(ref end); it = ar.op_Increment(ref it))
					{
						// For a unit, third-field entries that are not properties all go to Nodes,
						// whether or not they are nodes.
						if (IsProp(it._Mynode._Value)) Props.insert(ref pos, it._Mynode._Value);
						else Nodes.insert(ref pos, it._Mynode._Value);
					}
				};
			};

			if (IsNode(sQueryItem))
			{
				ai Vars2 = ParseNodeItem(sQueryItem);
				if (0 < Vars2.size())
				{
					ar end = Vars2.end();
					for (ar it = Vars2.begin(); !it.equal_to(ref end); it = ar.op_Increment(ref it))
					{
						// For a node, a member goes into every category it belongs to and is
						// dropped if it belongs to none.
						if (IsUnit(it._Mynode._Value)) Units.insert(ref pos, it._Mynode._Value);
						if (IsProp(it._Mynode._Value)) Props.insert(ref pos, it._Mynode._Value);
						if (IsNode(it._Mynode._Value)) Nodes.insert(ref pos, it._Mynode._Value);
					}
				}
			};
			return GetTypeOfItem(sQueryItem);
		}

		/// <summary>
		/// Clears the outputs and fills them with what directly contains sQueryItem: for a
		/// property, the units and nodes listing it; for a unit, the nodes listing it; for a node,
		/// the nodes and units listing it. Each check scans all of m_Units or m_Nodes and parses
		/// every entry.
		/// </summary>
		private ItemType UpperBounds(string sQueryItem, ref ai Nodes, ref ai Units, ref ai Props)
		{
			ai branch = null;
			GenericPair<ar, bool> pos = default(GenericPair<ar, bool>);
			Nodes.clear();
			Units.clear();
			Props.clear();

			if (IsProp(sQueryItem))
			{
				ar endU = m_Units.end();
				for (ar itU = m_Units.begin(); !itU.equal_to(ref endU); itU = ar.op_Increment(ref itU))
				{
					branch = ParseUnitItem(itU._Mynode._Value);
					ar branchEnd = branch.end();
					if (!branch.find(sQueryItem).equal_to(ref branchEnd))
					{
						Units.insert(ref pos, itU._Mynode._Value);
					}
				}
			};

			if (IsProp(sQueryItem))
			{
				ar endN = m_Nodes.end();
				for (ar itN = m_Nodes.begin(); !itN.equal_to(ref endN); itN = ar.op_Increment(ref itN))
				{
					branch = ParseNodeItem(itN._Mynode._Value);
					ar branchEnd = branch.end();
					if (!branch.find(sQueryItem).equal_to(ref branchEnd))
					{
						// A containing node that is also a property goes into both Nodes and
						// Props.
						if (IsProp(itN._Mynode._Value))
						{
							Nodes.insert(ref pos, itN._Mynode._Value);
							Props.insert(ref pos, itN._Mynode._Value);
						}
						else Nodes.insert(ref pos, itN._Mynode._Value);
					};
				}
			};

			if (IsUnit(sQueryItem))
			{
				ar end_n = m_Nodes.end();
				for (ar it_n = m_Nodes.begin(); !it_n.equal_to(ref end_n); it_n = ar.op_Increment(ref it_n))
				{
					branch = ParseNodeItem(it_n._Mynode._Value);
					ar branchEnd = branch.end();
					if (!branch.find(sQueryItem).equal_to(ref branchEnd))
					{
						if (IsUnit(it_n._Mynode._Value))
						{
							Nodes.insert(ref pos, it_n._Mynode._Value);
							Units.insert(ref pos, it_n._Mynode._Value);
						}
						else Nodes.insert(ref pos, it_n._Mynode._Value);
					};
				}
			};

			if (IsNode(sQueryItem))
			{
				ar end = m_Nodes.end();
				for (ar it = m_Nodes.begin(); !it.equal_to(ref end); it = ar.op_Increment(ref it))
				{
					branch = ParseNodeItem(it._Mynode._Value);
					ar branchEnd = branch.end();
					if (!branch.find(sQueryItem).equal_to(ref branchEnd))
					{
						if (IsNode(it._Mynode._Value)) Nodes.insert(ref pos, it._Mynode._Value);
						if (IsProp(it._Mynode._Value)) Props.insert(ref pos, it._Mynode._Value);
						if (IsUnit(it._Mynode._Value)) Units.insert(ref pos, it._Mynode._Value);
					}
				}
			};

			if (IsNode(sQueryItem))
			{
				ar end2 = m_Units.end();
				for (ar it2 = m_Units.begin(); !it2.equal_to(ref end2); it2 = ar.op_Increment(ref it2))
				{
					branch = ParseUnitItem(it2._Mynode._Value);
					ar branchEnd = branch.end();
					if (!branch.find(sQueryItem).equal_to(ref branchEnd))
					{
						Units.insert(ref pos, it2._Mynode._Value);
					}
				}
			};
			return GetTypeOfItem(sQueryItem);
		}

		/// <summary>
		/// The managed collections are released only when called with true, as Dispose does.
		/// </summary>
		protected void Dispose(bool bDisposing)
		{
			if (bDisposing) ReleaseItems();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
