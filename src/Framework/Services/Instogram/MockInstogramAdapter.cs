/*
 * Imitates the report, user-state and informed calls of IInstogramAdapter without any network
 * traffic, so code above it can run against fixed replies. Each method builds an HTTP 200 message
 * around a constant JSON body and wraps it in a finished task. It then waits 100 ms, reads the
 * body as a string and deserializes it with Newtonsoft into the matching response type. The
 * request argument is never read, so every call returns the same data.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.Instogram {

    internal class MockInstogramAdapter : IInstogramAdapter {

        private readonly IHttpAdapterAsync httpAdapter;

        /// <summary>
        /// Builds the HTTP adapter with the user time-out limit from InstogramServiceConsts.
        /// </summary>
        public MockInstogramAdapter() {
            httpAdapter = new HttpAdapterAsyncImpl(InstogramServiceConsts.Config.USER_HTTP_TIME_OUT_LIMIT_SECOND, true);
        }

        public async Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request) {
            var response = new HttpResponseMessage();
            response.StatusCode = System.Net.HttpStatusCode.OK;
            response.Content = new StringContent("{" +
                    "\"responseTimestamp\": 1546300800000," +
                    "\"header\": \"<calculated-hash-value>\"," +
                    "\"status\": \"ok\"," +
                    "}");

            var task = Task.FromResult<HttpResponseMessage>(response);

            // The 100 ms wait makes each call finish later and asynchronously, as a real request
            // would, rather than returning at once.
            await Task.Delay(100);

            await task;

            // Reading the content and then deserializing mirrors the path a real reply takes, so
            // the fixed JSON goes through the same property-name mapping as live data.
            var readStringTask = task.Result.Content.ReadAsStringAsync();
            await readStringTask;

            var reportUserResponse = JsonConvert.DeserializeObject<ReportUserResponse>(readStringTask.Result);
            return reportUserResponse;
        }

        public async Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request) {
            var response = new HttpResponseMessage();
            response.StatusCode = System.Net.HttpStatusCode.OK;
            // Unlike the other two bodies, this one carries state "BANNED" and an incident tag, so
            // UserStateResponse.State is always "BANNED" for callers of the mock.
            response.Content = new StringContent("{" +
                    "\"responseTimestamp\": 1546300800000," +
                    "\"header\": \"<calculated-hash-value>\"," +
                    "\"status\": \"ok\"," +
                    "\"state\": \"BANNED\"," +
                    "\"incidentTag\": \"usfgdjfl\"," +
                    "}");

            var task = Task.FromResult<HttpResponseMessage>(response);

            await Task.Delay(100);

            await task;

            var readStringTask = task.Result.Content.ReadAsStringAsync();
            await readStringTask;

            var ret = JsonConvert.DeserializeObject<UserStateResponse>(readStringTask.Result);
            return ret;
        }

        public async Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request) {
            var response = new HttpResponseMessage();
            response.StatusCode = System.Net.HttpStatusCode.OK;
            response.Content = new StringContent("{" +
                    "\"responseTimestamp\": 1546300800000," +
                    "\"header\": \"<calculated-hash-value>\"," +
                    "\"status\": \"ok\"," +
                    "}");

            var task = Task.FromResult<HttpResponseMessage>(response);

            await Task.Delay(100);

            await task;

            var readStringTask = task.Result.Content.ReadAsStringAsync();
            await readStringTask;

            var userInformedResponse = JsonConvert.DeserializeObject<UserInformedResponse>(readStringTask.Result);
            return userInformedResponse;
        }
    }
}
