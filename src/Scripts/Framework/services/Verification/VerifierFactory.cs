/*
 * Builds IVerifier instances: both overloads return a GooglePlayVerifier whatever platform string
 * is passed, and the coroutine overload first wraps the controller in a Unity HTTP adapter with a
 * five-second timeout.
 */
using BrataRen.Framework.Core.App;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.Framework.Services.Verification;

namespace BrataRen.Framework.Services.Verification {
	public class VerifierFactory {

		public VerifierFactory() {
			
		}

		public static IVerifier create(string platform, IHttpAdapter httpAdapter) {
			IVerifier verifier = null;
			verifier = new GooglePlayVerifier (httpAdapter);

			return verifier;
		}
		public static IVerifier create(string platform, ICoroutineController coroutineController) {
			return create(platform, new HttpAdapterUnityImpl(coroutineController, 5f));
		}
	}
}
