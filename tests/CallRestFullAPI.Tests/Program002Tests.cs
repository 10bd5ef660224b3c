/*
 * Runs 002_CallRestFullAPI against the shared echo server. It covers POST with a body or a file
 * path, GET with six, four or two arguments, the flag that prints reply headers, error statuses, a
 * refused connection and wrong argument counts. Each case checks the printed output, the echoed
 * request, and which of log.txt, log1.txt, log2.txt, log4.txt or log6.txt was written, since the
 * log file shows which branch ran.
 */
using Xunit;

namespace CallRestFullAPI.Tests
{
    // 002_CallRestFullAPI: url, method, header name, header value, content type or flag, body, flag.
    public class Program002Tests(EchoApi api) : IClassFixture<EchoApi>
    {
        const string Program = "002_CallRestFullAPI";
        /// <summary>
        /// Expected both as printed output and in log4.txt, with no arguments and with only a URL
        /// and post.
        /// </summary>
        const string WrongNumberOfArgs = "[{\"status\":\"-1\",\"message\":\"Wrong Number of Args.\"}]";

        [Fact]
        public void Post_SendsContentTypeHeaderAndBody_Flag1PrintsReplyHeadersThenBody()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", "post", "X-Key", "k1", "application/json",
                "{\"id\":5}", "1");

            Assert.StartsWith("Header:", run.Output);
            // POST with flag 1 lists reply headers as "name: value", while the GET case below
            // expects "name=value".
            Assert.Contains("Content-Type: application/json", run.Output);
            Assert.Contains(Environment.NewLine + "Body:{", run.Output);
            Assert.Equal("POST", run.Echo.GetProperty("method").GetString());
            Assert.Equal("k1", run.SentHeader("X-Key"));
            Assert.Equal("application/json", run.SentHeader("Content-Type"));
            Assert.Equal("{\"id\":5}", run.Echo.GetProperty("body").GetString());
            // log.txt records "PostCheck Header" followed directly by the body that was sent.
            Assert.Equal("PostCheck Header{\"id\":5}", run.Log("log.txt"));
        }

        [Fact]
        public void Post_BodyNamingAFile_SendsTheFileText()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "from the file");

            // The body argument is the path of an existing file, so its text is sent instead of
            // the path.
            var run = EchoApi.Run(Program, api.Url + "/orders", "post", "X-Key", "k1", "text/plain", file);

            Assert.Equal("from the file", run.Echo.GetProperty("body").GetString());
        }

        [Fact]
        public void Post_ErrorStatus_PrintsAndLogsTheMessage()
        {
            var run = EchoApi.Run(Program, api.Url + "/status/500", "post", "X-Key", "k1", "text/plain", "x");

            Assert.Equal("The remote server returned an error: (500) Internal Server Error.", run.Output);
            // A 500 reply makes the POST print only the WebException message, which log.txt
            // appends after the body.
            Assert.Equal("PostCheck Headerx" + run.Output, run.Log("log.txt"));
        }

        [Fact]
        public void Get_SixArgs_PrintsAndLogsTheReply()
        {
            // GET with an empty content type and body, six arguments in all, logs to log.txt as
            // POST does.
            var run = EchoApi.Run(Program, api.Url + "/orders", "get", "X-Key", "k1", "", "");

            Assert.Equal("GET", run.Echo.GetProperty("method").GetString());
            Assert.Equal(run.Output, run.Log("log.txt"));
        }

        [Fact]
        public void Get_HeaderAndFlag1_SendsHeader_PrintsReplyHeadersThenBody()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", "get", "X-Key", "k1", "1");

            Assert.StartsWith("Header:", run.Output);
            Assert.Contains("Content-Type=application/json", run.Output);
            Assert.Contains(Environment.NewLine + "Body:{", run.Output);
            Assert.Equal("k1", run.SentHeader("X-Key"));
        }

        [Fact]
        public void Get_HeaderAndOtherFlag_PrintsAndLogsTheBody()
        {
            // A flag other than 1 prints only the reply body and logs it to log2.txt.
            var run = EchoApi.Run(Program, api.Url + "/orders", "get", "X-Key", "k1", "0");

            Assert.Equal("k1", run.SentHeader("X-Key"));
            Assert.Equal(run.Output, run.Log("log2.txt"));
        }

        [Fact]
        public void Get_UrlOnly_PrintsAndLogsTheReplyToLog6()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", "get");

            Assert.Equal("/orders", run.Echo.GetProperty("path").GetString());
            Assert.Equal(run.Output, run.Log("log6.txt"));
        }

        [Fact]
        public void StatusAnswers_OtherMethodIsUnderConstruction_WrongArgCountsAreLogged()
        {
            var other = EchoApi.Run(Program, api.Url + "/orders", "put", "X-Key", "k1", "", "");
            // A method other than get or post, given six arguments, prints status 101.
            Assert.Equal("[{\"status\":\"101\",\"message\":\"Under construction.\"}]", other.Output);

            foreach (var run in new[] { EchoApi.Run(Program), EchoApi.Run(Program, api.Url + "/orders", "post") })
            {
                Assert.Equal(WrongNumberOfArgs, run.Output);
                Assert.Equal(WrongNumberOfArgs, run.Log("log4.txt"));
            }
        }

        [Fact]
        public void WebClientFailures_PrintErrorBodyOrMessage_LogMessageBehindProgressCounter()
        {
            var error = EchoApi.Run(Program, api.Url + "/status/404", "get", "X-Key", "k1", "", "");
            Assert.Equal("/status/404", error.Echo.GetProperty("path").GetString());
            // The digit before the message in log2.txt depends on the failure: 1 for this 404
            // reply and 2 for the refused connection below.
            Assert.Equal("1The remote server returned an error: (404) Not Found.", error.Log("log2.txt"));

            // FreePort hands back a port that nothing listens on, so the connection is refused.
            var refused = EchoApi.Run(Program, $"http://127.0.0.1:{EchoApi.FreePort()}/orders", "get");
            Assert.Contains("Connection refused", refused.Output);
            Assert.Equal("2" + refused.Output, refused.Log("log2.txt"));
        }

        [Fact]
        public void EveryRun_AppendsArgsToLog1_WithTheHeaderValueMasked()
        {
            var run = EchoApi.Run(Program, api.Url + "/orders", "get", "X-Key", "secret", "0");

            // log1.txt holds all the arguments run together, with the header value written as ***.
            Assert.Equal(api.Url + "/ordersgetX-Key***0", run.Log("log1.txt"));
        }
    }
}
