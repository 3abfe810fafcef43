/*
 * Loads and caches a table background texture on first use. Types i and c load from Resources, and
 * c is tinted through color. custom reads a file through WWW and compresses it; nulling txt forces
 * a reload.
 */
using UnityEngine;

public class texture{
	public Texture txt;
	public string type;
	public string path;
	public Color color = Color.white;
	
	public texture(string type, string path) 
	{
		this.path = path;
		this.type = type;
	}
	
	public Texture getTexture()
	{
		if(txt==null)
		{
			switch(type)
			{
				case "i": case "c":
					txt = Resources.Load(path) as Texture;
					break;
				case "custom":
					WWW txtFromFile = new WWW("file://" + path);
					Texture2D fileTexture = txtFromFile.texture;
					fileTexture.Compress(true);
					txt = fileTexture;
					txtFromFile.Dispose();
					break;
			}
		}
		return txt;
	}
}
