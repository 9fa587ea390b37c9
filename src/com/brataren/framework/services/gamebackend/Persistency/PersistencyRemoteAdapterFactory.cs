/*
 * Chooses the persistency adapter: only the exact, case-sensitive string "Gamesparks" gives the
 * GameSparks adapter, and any other value, null included, logs a notice and gives the mock.
 */
namespace BrataRen.Framework.Services.GameBackend.Persistency {
	public static class PersistencyRemoteAdapterFactory {

		public static IPersistencyRemoteAdapter GetPersistencyAdapter(string type = null) {

			if("Gamesparks" == type) {
				return new GameSparksPersistencyRemoteAdapter();
			}
			GameBackendService.LogMock("[PersistencyRemoteAdapterFactory] Using the mock adapter for persistency remote adapter.");
			return new MockPersistencyRemoteAdapter();
		}
	}
}
