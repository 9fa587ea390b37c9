/*
 * Builds a static list of daily chest definitions from the "_Data_DailyChests" text database, with
 * one definition per row that has a Step. It picks one by a day count that wraps around the list.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

public class DailyChestDefinition
{
    // ReSharper disable InconsistentNaming
    private const string k_DataResourceFileName = "_Data_DailyChests";
    public int Step;
    public string ChestId;
    // ReSharper restore InconsistentNaming

    public DailyChestDefinition(ExcelRow row)
    {
        Step = row["Step"];
        ChestId = row["Chest ID"];
    }

    public static void LoadDailyChestDefinitions()
    {
        var data = new ExcelTextDatabase(k_DataResourceFileName);

        DailyChestDefinition def = null;

        foreach (ExcelRow row in data.Rows)
        {
            // Rows whose Step cell is blank are skipped and never reach the constructor.
            if (string.IsNullOrEmpty(row["Step"].String()))
            {
                continue;
            }

            def = new DailyChestDefinition(row);
            Definitions.Add(def);
        }
    }

    public static DailyChestDefinition GetChestDefinitionAfterDays(int index)
    {
        // The day index wraps around the list: with 7 definitions, index 9 gives 9 % 7 = 2. At
        // least one definition must be loaded, and the index must not be negative.
        index = index % Definitions.Count;
        return Definitions[index];
    }

    public static List<DailyChestDefinition> Definitions = new List<DailyChestDefinition>();
}
