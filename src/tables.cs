using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Static dictionaries are shared by every instance of this class.
/// </summary>
public class tables
{
	//Dictionary of tables that contain table names and background names
	public static Dictionary<int, table> tableList = new Dictionary<int, table>();

	//Dictionary of textures, that are to be used as the backgrounds for the tables
	Dictionary<string, texture> textures;
	GameObject plane;

	public static Dictionary<string, string[]> savedTables = new Dictionary<string, string[]>();

	//key-background name, value-(bg path, background type)
	//there are 3 types of backgrounds - image (i)
	//                                   color (c)
	//(Default backgrounds are loaded via Resources.Load)
	//                                    custom (custom)
	//custom backgrounds can only be loaded from file system
	//Texture of custom background is loaded via WWW class
	Dictionary<string, string[]> tableTexturesList = new Dictionary<string, string[]>{
		{"1",new string[]{"textures/bg/bg1", "i"}},
		{"2",new string[]{"textures/bg/bg2", "i"}},
		{"3",new string[]{"textures/bg/bg8", "i"}},
		{"4",new string[]{"textures/bg/bg10", "i"}},
		{"5",new string[]{"textures/bg/bg4", "i"}},
		{"6",new string[]{"textures/bg/bg18", "i"}},
		{"7",new string[]{"0.06;0.55;0", "c"}},
		{"8",new string[]{"0;0.17;0.55", "c"}},
		{"9",new string[]{"0.55;0;0", "c"}},
		{"10",new string[]{"0.41;0;0.55", "c"}},
		{"11",new string[]{"0.86;0.86;0", "c"}},
		{"12",new string[]{"1;1;1", "c"}}
	};

	//create the texture dictionary and find the table plane
	public tables ()
	{
		textures = new Dictionary<string, texture>();
		plane = GameObject.Find ("Plane");
	}

	//set active table, and change the background
	public void setActiveTable(int tableNum)
	{
		demo.table = tableNum;
		// Throws if tableNum has no entry in tableList.
		setTableBG(tableList [tableNum].textureName);
	}

	//save state of all tables, so that table objects can be serialized
	//current: tableNumber;tableName;backgroundName|tableNumber;tableName;backgroundName
	public string getTablesState()
	{
		List<string> tablesList = new List<string>();
		foreach (KeyValuePair<int, table> tuple in tableList) 
		{
			tablesList.Add(tuple.Key+";"+tuple.Value.tableName+";"+tuple.Value.textureName);
		}
		return string.Join("|", tablesList.ToArray()) ;
	}

	//resotre the state of tables
	public void loadTablesState(string tablesState)
	{
		string[] tablesList = tablesState.Split('|');
		// Splitting an empty string gives one empty element, so an empty state falls back to seven
		// default tables with table 1 active.
		if (tablesList.Length==0 || tablesList[0]== string.Empty) 
		{
			loadDefaultTables();
			setActiveTable(1);
			return;
		}

		for (int i=0; i<tablesList.Length; i++) 
		{
			// A table name containing ';' or '|' breaks this format, and a malformed number makes
			// Int32.Parse throw.
			string[] table = tablesList[i].Split(';');
			// Later entries replace earlier ones with the same number.
			if(tableList.ContainsKey(Int32.Parse(table[0])))
			{
				tableList.Remove(Int32.Parse(table[0]));
			}
			tableList.Add(Int32.Parse(table[0]), new table(table[1], table[2]));
		}
	}

	//create default tables
	private void loadDefaultTables()
	{
		// Default tables 1 to 7 are named and textured by their number, matching keys in
		// tableTexturesList.
		for(int i = 1; i<8; i++)
		{
			tableList.Add(i, new table(i+"", i+""));
		}
	}

	//create default backgrounds (Textures and color)
	private void loadDefaultTextures()
	{
		foreach( KeyValuePair<string,string[]> bg in tableTexturesList)
		{
			// Colour backgrounds reuse a white texture tinted through _Color, each string holding
			// r;g;b in 0 to 1.
			if (bg.Value[1] == "c")
			{
				string[] rgb = bg.Value[0].Split(';');
				// Add throws on a duplicate key, so this runs once per instance, from loadBGs.
				textures.Add (bg.Key, new texture("c", "textures/bg/white"));
				textures[bg.Key].color = new Color(float.Parse(rgb[0], CultureInfo.InvariantCulture), float.Parse(rgb[1], CultureInfo.InvariantCulture), float.Parse(rgb[2], CultureInfo.InvariantCulture));
			}
			if (bg.Value[1] == "i")
				textures.Add (bg.Key, new texture("i", bg.Value[0]));
		}
	}

	//set table backround
	public void setTableBG(string tName)
	{
		// Both the texture and the tint are set, so an image background keeps its stored white
		// tint.
		plane.renderer.material.mainTexture = null;
		plane.renderer.material.SetTexture("_MainTex", textures[tName].getTexture());
		plane.renderer.material.SetColor("_Color", textures [tName].color);
		// Lets the previous background texture be freed once no material refers to it.
		Resources.UnloadUnusedAssets();
		// Records the background on the active table so getTablesState saves it.
		tableList[demo.table].textureName = tName;
	}

	//add new custom background
	//load background texture via WWW class and assign it to a texture from textures dictionary
	public bool addNewBG(string tName, string pathTXT)
	{
		if (!textures.ContainsKey(tName))
			textures.Add(tName, new texture("custom",pathTXT));

		setTableBG (tName);
		return true;
	}

	//delete selected background
	public bool deleteBG(string textureName)
	{
		// Deleting a background used by a table makes a later setTableBG with that name throw.
		textures [textureName].txt = null;
		textures.Remove (textureName);
		return true;
	}

	//get state of saved backgrounds
	public string getBGs()
	{
		List<string> bgList = new List<string>();
		foreach(KeyValuePair<string, texture> tuple in textures)
		{
			// Only custom backgrounds are saved; built-in ones are rebuilt by loadDefaultTextures.
			if (tuple.Value.type == "custom")
				bgList.Add(tuple.Key+";"+ tuple.Value.path);
		}
		return string.Join("|", bgList.ToArray());
	}

	//load state of saved background
	public void loadBGs(string BGs)
	{
		// Built-ins load first so a saved custom entry cannot take a built-in key.
		loadDefaultTextures ();
		string[] bgList = BGs.Split('|');
		if (bgList.Length == 0 || bgList [0] == string.Empty)
			return;

		for (int i=0; i<bgList.Length; i++) 
		{
			string[] bg = bgList[i].Split(';');
			if(!textures.ContainsKey(bg[0]))
			{
				textures.Add(bg[0], new texture("custom", bg[1]));
			}
		}
	}

	//load user saved tables
	public void loadSavedTables(string sTables)
	{
		// Format: name#a#b@name#a#b. An entry without exactly three parts stops the whole load,
		// skipping later entries.
		string[] sTablesSplit = sTables.Split ('@');
		foreach (string table in sTablesSplit) 
		{
			string[] tableSplit = table.Split('#');
			if(tableSplit.Length!=3)
				return;
			if(savedTables.ContainsKey(tableSplit[0]))
			{
				savedTables[tableSplit[0]] =  new string[]{tableSplit[1], tableSplit[2]};
			}
			else
			{
				savedTables.Add(tableSplit[0], new string[]{tableSplit[1], tableSplit[2]});
			}
		}
	}

	//delete user saved table
	public void removeSavedTable(string tableName)
	{
		savedTables.Remove (tableName);
	}

	//add new user saved table
	public void addSavedTable(string tableName, string[] tableState)
	{
		// Throws if the name already exists.
		savedTables.Add (tableName, tableState);
	}

	//get stored user table
	public static string[] getSavedTable(string tableName)
	{
		return savedTables [tableName];
	}

	//get state of user saved tables
	public string getSavedTables()
	{
		List<string> tablesList = new List<string>();
		foreach(KeyValuePair<string, string[]> tuple in savedTables)
		{
			tablesList.Add(tuple.Key+"#"+ tuple.Value[0] + "#" + tuple.Value[1]);
		}
		return string.Join("@", tablesList.ToArray());
	}
}
