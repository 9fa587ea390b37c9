/*
 * Holds a save payload and its metadata as JSON strings under save_data and save_metadata;
 * GetMetadata deserializes the metadata, returning a new GameMetadata when it is null, empty or
 * fails to parse.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons.DebugTools
{
	public struct GameData
	{
		[JsonProperty("save_data")]
		public string save;

        [JsonProperty("save_metadata")]
        public string metadata;

        public GameMetadata GetMetadata()
        {
            if (string.IsNullOrEmpty(metadata))
            {
                return new GameMetadata();
            }

            try
            {
                var retData = JsonConvert.DeserializeObject<GameMetadata>(metadata);
                return retData;
            }
            catch
            {
                return new GameMetadata();
            }
        }
	}
}
