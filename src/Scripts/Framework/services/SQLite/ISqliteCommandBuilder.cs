namespace BrataRen.Framework.Services.SQLite {
	public interface ISqliteCommandBuilder {
		string GetCommandText();
	}
}
