/// <summary>
/// Holds one table's display name and the key of its background.
/// </summary>
public class table{
	public string tableName;
	public string textureName;

	public table(string tableName, string textureName) 
	{
		this.tableName = tableName;
		this.textureName = textureName;
	}
}
