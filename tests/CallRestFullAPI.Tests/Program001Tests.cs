/*
 * Runs 001_CallRestFullAPI against the shared echo server. From the echoed request and the log
 * files in the run folder, it checks which method and headers were sent and what was logged.
 */
using Xunit;

namespace CallRestFullAPI.Tests
{
    // 001_CallRestFullAPI: url, method, [header1 name, header1 value, [header2 name, header2 value,
    // [body parameter name, body]]]
    public class Program001Tests(EchoApi api) : IClassFixture<EchoApi>
    {
        const string Program = "001_CallRestFullAPI";

        [Fact]
        public void Get_SendsHeadersWithAValue_PrintsAndLogsTheReply()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", "get", "X-Key", "abc", "X-Blank", " ");

            Assert.Equal("GET", run.Echo.GetProperty("method").GetString());
            Assert.Equal("abc", run.SentHeader("X-Key"));
            // A header whose value is a single space does not reach the server.
            Assert.Null(run.SentHeader("X-Blank"));
            Assert.Equal(run.Output, run.Log("log.txt"));
        }

        [Fact]
        public void Post_SendsBodyWithItsParameterNameAsContentType_LogsCheckThenReply()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", "post", "X-Key", "abc", "X-Two", "two",
                "application/json", "{\"id\":5}");

            Assert.Equal("POST", run.Echo.GetProperty("method").GetString());
            Assert.Equal("abc", run.SentHeader("X-Key"));
            Assert.Equal("two", run.SentHeader("X-Two"));
            Assert.Equal("application/json", run.SentHeader("Content-Type"));
            Assert.Equal("{\"id\":5}", run.Echo.GetProperty("body").GetString());
            // log.txt holds the text "check before call" followed directly by the printed reply.
            Assert.Equal("check before call" + run.Output, run.Log("log.txt"));
        }

        [Fact]
        public void TooFewArgs_PrintsAndLogsTheError()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders");

            // With only the URL given, the program prints the runtime's index-out-of-range message
            // and writes it to log3.txt.
            Assert.Equal("Index was outside the bounds of the array.", run.Output);
            Assert.Equal(run.Output, run.Log("log3.txt"));
        }

        [Theory]
        [InlineData(" GET ", "GET")]
        [InlineData("put", "POST")]
        public void Method_OnlyGetInAnyCaseIsSentAsGet_AnyOtherAsPost(string method, string sent)
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", method);

            Assert.Equal(sent, run.Echo.GetProperty("method").GetString());
        }
    }
}
