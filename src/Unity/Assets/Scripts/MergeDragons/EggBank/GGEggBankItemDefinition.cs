/*
 * Names the unopened and decision jeweled eggs and tells them apart by exact string match; an
 * instance's Name starts as the unopened egg.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGEggBankItemDefinition
    {
        private const string InitialEgg = "JeweledEggNormal";
        private const string DecisionEgg = "JeweledEggDecision";

        public string Name = InitialEgg;

        public static bool IsUnopened(string name)
        {
            return name == InitialEgg;
        }

        public static bool IsDecision(string name)
        {
            return name == DecisionEgg;
        }
    }
}
