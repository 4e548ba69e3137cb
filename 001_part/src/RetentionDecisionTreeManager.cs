/*
 * Chooses and fires retention levers for the player's current level by walking a binary decision
 * tree. Each tree comes from a '|'-separated script stored in AB variables per level. It is cached
 * in save data together with its version, and discarded when that version appears in the level's
 * invalidated list. setup finds the highest level that has a tree and subscribes to level-change
 * and unpause events. Each trigger rebuilds the tree for the current level and runs it. Parsing
 * shares static state (the line array, cursor and current line), so only one tree can be parsed at
 * a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class RetentionDecisionTreeManager
{
	#region Properties
	/// <summary>
	/// Set by load_saved_tree and, when falling back to AB data, by load_tree. After any load it
	/// holds the version last examined.
	/// </summary>
	public static int VersionBeingUsedNow { get; private set; }
	#endregion
	
	#region Member Variables
	private static string[] s_decision_tree_string_array = null;
	private static RetentionTreeNode s_tree_root = null;

	// String parsing
	private static string s_current_line = string.Empty;
	/// <summary>
	/// Index of the next line to read, so it is always one ahead of s_current_line.
	/// </summary>
	private static int s_line_number = 0;

	// Performance
	private static int s_highest_level_tree = 0;

	// Constants
	private const string IF_STATEMENT = "if";
	private const string ELSE_STATEMENT = "else";
	private const string RETURN_STATEMENT = "return";

	private const string DECISION_COROUTINE_NAME = "RetentionTreeLevelChange";

	private static readonly YieldInstruction WAIT_TO_RUN_DECISION_TREE = new WaitForSeconds(RUN_DECISION_TREE_DELAY);
	private const float RUN_DECISION_TREE_DELAY = 5.0f;

	/// <summary>
	/// Paired with the coroutine name to identify the delayed run, so a later level change can stop
	/// it.
	/// </summary>
	private static object s_coroutine_object = new object();
	
	// Save Data
	private const string SAVE_KEY_VERSION = "RetentionTreeVersion::";
	private const string SAVE_KEY_TREE = "RetentionTree::";
	#endregion

	#region Public Methods
	public static void setup()
	{
		// Grab the highest level that has a tree
		foreach (KeyValuePair<int, ABVariableString> key_value in ABVariables.RETENTION_DECISION_TREE)
		{
			if (key_value.Key > s_highest_level_tree)
			{
				s_highest_level_tree = key_value.Key;
			}
		}

		// Players above every configured level never subscribe, so no tree ever runs for them.
		if (PlayerManager.Level > s_highest_level_tree)
		{
			// We're just too old. Go home.
			return;
		}
		
		add_listeners();
		
		load_and_run_tree();
	}

	public static void print_current_tree()
	{
		if(s_tree_root == null)
		{
			return;
		}
		print_tree_recursive(s_tree_root);
	}

	/// <summary>
	/// Picks the lowest configured level strictly above the player's level. For example, with keys
	/// 3, 5 and 8 and the player at level 5, it prints level 8's tree. It goes through load_tree,
	/// so it overwrites the shared parse state and VersionBeingUsedNow and may save that level's
	/// tree.
	/// </summary>
	public static void print_next_tree()
	{
		int[] tree_levels = ABVariables.RETENTION_DECISION_TREE.Keys.ToArray();

		// Sort the keys
		System.Array.Sort(tree_levels);

		// Look for the next level
		foreach (int level in tree_levels)
		{
			if (PlayerManager.Level < level)
			{
				RetentionTreeNode root = load_tree(level);
				print_tree_recursive(root);
				return;
			}
		}
	}
	#endregion

	#region Private Methods
	
	/// <summary>
	/// Past the end, the line becomes empty. Every StartsWith check then fails, which ends parsing.
	/// </summary>
	private static void read_next_line()
	{
		if (s_line_number >= s_decision_tree_string_array.Length)
		{
			s_current_line = string.Empty;
			return;
		}
		
		s_current_line = s_decision_tree_string_array[s_line_number];
		
		s_line_number++;
	}

	private static int get_current_version(int level)
	{
		ABVariableInt version = null;
		ABVariables.RETENTION_DECISION_TREE_VERSIONS.TryGetValue(level, out version);
		
		if(version == null)
		{
			return 0;
		}
		
		return version.Value;
	}
	
	private static void add_listeners()
	{
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		Main.on_game_unpause_event += on_game_unpause_listener;
	}

	private static void remove_listeners()
	{
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
		Main.on_game_unpause_event -= on_game_unpause_listener;
	}
	
	/// <summary>
	/// Clears the shared parse state and the root before rebuilding, so a failed load leaves no old
	/// tree to run.
	/// </summary>
	private static void load_and_run_tree()
	{
		// Clear the tree
		s_decision_tree_string_array = null;
		s_line_number = 0;

		s_tree_root = null; 

		s_tree_root = load_tree(PlayerManager.Level);

		run_tree();
	}

	/// <summary>
	/// Saved data is preferred. AB data is used only when the saved version is invalid or nothing
	/// is saved, and then only if the current AB version is valid. A tree is saved only when
	/// parsing returns a root.
	/// </summary>
	private static RetentionTreeNode load_tree(int level)
	{
		// What the data is
		string decision_tree_string = string.Empty;
		
		// Grab data, and either save or get it
		decision_tree_string = load_saved_tree(level);

		// If the tree is empty, then we don't have it saved, so we need to get the actual tree
		if(string.IsNullOrEmpty(decision_tree_string))
		{
			VersionBeingUsedNow = get_current_version(level);
			
			// If the version is invalid, do not create a tree
			if(!is_tree_version_valid(level, VersionBeingUsedNow))
			{
				return null;
			}
			
			ABVariableString tree_from_ab = null;
			ABVariables.RETENTION_DECISION_TREE.TryGetValue(level, out tree_from_ab);
			
			if(tree_from_ab == null)
			{
				return null;
			}
			
			decision_tree_string = tree_from_ab.Value;
		}
		
		// If there is no AB variable and no save data for the tree, do not attempt to load it
		if(string.IsNullOrEmpty(decision_tree_string))
		{
			return null;
		}
		
		// Sanitize and split string
		s_decision_tree_string_array = decision_tree_string.Replace(" ", string.Empty).Split('|');
		
		s_line_number = 0;
		
		// Populate S_CURRENT_LINE with the first line
		read_next_line();
		
		// Build the tree
		RetentionTreeNode node = create_tree_recursive(new RetentionTreeNode(1, 1));
		
		if(node != null)
		{
			// Save the string 
			string key = SAVE_KEY_TREE + level;
			SaveSystem.set_string(key, decision_tree_string);
			
			// Save this version
			string version_key = SAVE_KEY_VERSION + level;
			SaveSystem.set_int(version_key, VersionBeingUsedNow);
		}
		
		return node;
	}
	
	private static string load_saved_tree(int level)
	{
		string saved_version_key = SAVE_KEY_VERSION + level;
		VersionBeingUsedNow = SaveSystem.get_int(saved_version_key, 0);
		
		if(!is_tree_version_valid(level, VersionBeingUsedNow))
		{
			return string.Empty;
		}
		
		string saved_tree_key = SAVE_KEY_TREE + level;
		string saved_tree = SaveSystem.get_string(saved_tree_key, string.Empty);
		
		return saved_tree;
	}
	
	/// <summary>
	/// A level with no entry in the invalidated-versions map counts as invalid, so no tree loads
	/// for it. Otherwise the version is compared as text; for example, "2|4" rejects versions 2 and
	/// 4.
	/// </summary>
	private static bool is_tree_version_valid(int level, int version)
	{
		ABVariableString invalid_versions_string = null;
		ABVariables.RETENTION_DECISION_TREE_INVALIDATED_VERSIONS.TryGetValue(level, out invalid_versions_string);
		
		if(invalid_versions_string == null)
		{
			return false;
		}
		
		string[] invalid_versions = invalid_versions_string.Value.Split('|');
		
		return !invalid_versions.Contains(version.ToString());
	}
	
	/// <summary>
	/// Reads "if", "return", then an optional nested "if" for the left subtree, then "else",
	/// "return", then an optional "if" for the right subtree. A nested node takes the first "else"
	/// that follows it. In "ifA|returnx|ifB|returny|else|returnz|else|returnw", B gets z and the
	/// root gets w. Children take level+1 and breadth 2b-1 (left) or 2b (right), so the root's
	/// children are (2,1) and (2,2).
	/// </summary>
	private static RetentionTreeNode create_tree_recursive(RetentionTreeNode current_node)
	{
		if (s_current_line.StartsWith(IF_STATEMENT))
		{
			current_node.m_question = new RetentionTreeQuestion(s_current_line);
			
			read_next_line();
			
			// If there is an IF, then there MUST be a return statement, otherwise, the tree is invalid
			if(!s_current_line.StartsWith(RETURN_STATEMENT))
			{
				return null;
			}
			
			// Lever IDs read as breadth, "X", level, "Y"; for the root this gives "1X1Y".
			current_node.m_lever_left = new RetentionTreeLever(s_current_line, current_node.m_breadth.ToString() + "X" + current_node.m_level.ToString() + "Y");
			
			read_next_line();

			if (s_current_line.StartsWith(IF_STATEMENT))
			{
				current_node.m_left_node = create_tree_recursive(new RetentionTreeNode(current_node.m_level+1, (current_node.m_breadth*2)-1));
			}
		}
		
		if(s_current_line.StartsWith(ELSE_STATEMENT))
		{
			read_next_line();
			
			// If an else statement is not followed by a return statement, the tree is invalid
			if(!s_current_line.StartsWith(RETURN_STATEMENT))
			{
				return null;
			}
			
			current_node.m_lever_right = new RetentionTreeLever(s_current_line, current_node.m_breadth.ToString() + "X" + current_node.m_level.ToString() + "Y");
			
			read_next_line();
			
			if (s_current_line.StartsWith(IF_STATEMENT))
			{
				current_node.m_right_node = create_tree_recursive(new RetentionTreeNode(current_node.m_level+1, (current_node.m_breadth*2)));
			}
		}
		
		return current_node;
	}

	private static void print_tree_recursive(RetentionTreeNode current_node)
	{
		if(current_node == null)
		{
			return;
		}
		
		current_node.print();
		
		print_tree_recursive(current_node.m_left_node);
		print_tree_recursive(current_node.m_right_node);
	}

	/// <summary>
	/// At most one lever is pulled per run. A yes answer pulls the unpulled left lever or else goes
	/// down the left branch; a no answer does the same on the right. The walk ends when it reaches
	/// a missing child.
	/// </summary>
	private static void run_tree()
	{
		RetentionTreeNode current_node = s_tree_root;
		
		while (current_node != null)
		{
			if (current_node.m_question.is_player_likely_to_churn())
			{
				if(!current_node.m_lever_left.HasLeverBeenPulled)
				{
					current_node.m_lever_left.pull_lever();
					return;
				}
				else
				{
					current_node = current_node.m_left_node;
				}
			}
			else
			{
				if(current_node.m_lever_right != null && !current_node.m_lever_right.HasLeverBeenPulled)
				{
					current_node.m_lever_right.pull_lever();
					return;
				}
				else
				{
					current_node = current_node.m_right_node;
				}
			}
		}
	}
	
	private class RetentionTreeNode
	{
		public int m_level;
		public int m_breadth;
		public RetentionTreeQuestion m_question;
		public RetentionTreeLever m_lever_left;
		public RetentionTreeLever m_lever_right;
		public RetentionTreeNode m_left_node;
		public RetentionTreeNode m_right_node;

		private RetentionTreeNode()
		{

		}

		public RetentionTreeNode(int level, int breadth)
		{
			m_level = level;
			m_breadth = breadth;
		}

		public void print()
		{
			// A node prints only when it has a question and both levers.
			if(m_question == null || m_lever_left == null || m_lever_right == null)
			{
				return;
			}

			m_question.print();
			m_lever_left.print();
			m_lever_right.print();
		}
	}	
	
	#endregion
	#region Coroutines
	private static System.Collections.IEnumerator player_level_coroutine()
	{
		yield return WAIT_TO_RUN_DECISION_TREE;
		
		load_and_run_tree();
	}
	#endregion
	#region Listeners
	private static void on_player_level_changed_listener()
	{
		// The pending run is cancelled first, so several level changes within five seconds lead to
		// one tree run after the last change.
		CoroutineManager.Instance.stop_coroutine(s_coroutine_object, DECISION_COROUTINE_NAME);
		
		if (PlayerManager.Level > s_highest_level_tree)
		{
			// We're just too old. Go home.
			remove_listeners();
			return;
		}
		
		CoroutineManager.Instance.start_coroutine(s_coroutine_object, DECISION_COROUTINE_NAME, player_level_coroutine());
	}
	
	private static void on_game_unpause_listener()
	{
		if (PlayerManager.Level > s_highest_level_tree)
		{
			// We're just too old. Go home.
			remove_listeners();
			return;
		}

		load_and_run_tree();
	}
	#endregion
}
