using System.Collections.Generic;

/// <summary>
/// A predefined bundle of loot: a fixed list of items and amounts, read from the loot list data table
/// (columns "Loot List Name", then "Item N" / "Count N").
/// </summary>
public class LootListDefinition {
  private const string k_DataResourceFileName = "_Data_Loot Lists";
  private const int k_maxItems = 5;

  private static UberDictionary<string, LootListDefinition> s_lootLists = new UberDictionary<string, LootListDefinition>("LootLists", "LootListDefinition.cs");

  private readonly List<ItemAmountPair> m_items = new List<ItemAmountPair>();

  public IEnumerable<ItemAmountPair> Items { get { return m_items; } }

  public static void LoadPredefinedBundles() {
    ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
    foreach (ExcelRow row in db.Rows) {
      string name = row["Loot List Name"].String();
      if (name == string.Empty) continue;

      LootListDefinition list = new LootListDefinition();
      for (int i = 1; i <= k_maxItems && row.HasColumn("Item " + i) && row["Item " + i].HasValue; i++) {
        int count = row["Count " + i].HasValue ? (int)row["Count " + i] : 1;
        list.m_items.Add(new ItemAmountPair(row["Item " + i].String(), count));
      }

      if (s_lootLists.ContainsKey(name))
        GuiManager.ErrorMessage("Found two loot lists with the same name: " + name);
      else
        s_lootLists.Add(name, list);
    }
  }

  public static LootListDefinition Get(string name) {
    if (string.IsNullOrEmpty(name)) return null;
    if (!s_lootLists.ContainsKey(name)) {
      GuiManager.ErrorMessage("No loot list named " + name);
      return null;
    }
    return s_lootLists[name];
  }
}
