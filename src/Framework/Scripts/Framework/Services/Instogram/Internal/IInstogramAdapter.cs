using BrataRen.Framework.Services.Instogram;
using System.Threading.Tasks;

namespace BrataRen.Framework.Http {
	// The calls of the Instogram (user report and moderation) backend.
	internal interface IInstogramAdapter {

		Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request);

		Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request);

		Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request);
	}
}
