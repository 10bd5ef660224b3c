/*
 * Sends one HTTP request built from command-line arguments and echoes the response body to the
 * console and log.txt. Argument 0 is the URL, argument 1 picks GET or POST, and later pairs hold
 * optional headers and, for POST, a body. Errors are caught and written to separate log files.
 */
using System;
using System.Net;
using RestSharp;
using System.IO;

namespace CallRestFullAPI
{
    class Program
    {
        static void Main(string[] args)
        {
            CallPayUMoneyAPI(args);
        }

        private static void CallPayUMoneyAPI(string[] args)
        {
            try {
                // Any second argument other than "get", ignoring case and surrounding spaces,
                // takes the POST branch.
                if (args[1].ToLower().Trim() == "get") {
                    var client = new RestClient(args[0]);
                    client.Timeout = -1;
                    var request = new RestRequest(Method.GET);
                    // Headers come as name/value pairs at indexes 2-3 and 4-5, and a pair is
                    // skipped when its value is missing or blank. For example, five arguments add
                    // only the first header.
                    if (args.Length > 3 && args[3].Trim().Length > 0) {
                        request.AddHeader(args[2], args[3]);
                    }
                    if (args.Length > 5 && args[5].Trim().Length > 0) {
                        request.AddHeader(args[4], args[5]);
                    }
                    // This TLS 1.2 setting applies to the whole process and is set before Execute
                    // so the call uses it.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    IRestResponse response = client.Execute(request);
                    Console.WriteLine(response.Content);
                    System.IO.File.AppendAllText("log.txt", response.Content);
                } else {
                    var client = new RestClient(args[0]);
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    if (args.Length > 3 && args[3].Trim().Length > 0) {
                        request.AddHeader(args[2], args[3]);
                    }
                    if (args.Length > 5 && args[5].Trim().Length > 0) {
                        request.AddHeader(args[4], args[5]);
                    }
                    // Indexes 6-7 give the request body's name and value; the GET branch never
                    // reads them.
                    if (args.Length > 7 && args[7].Trim().Length > 0) {
                        request.AddParameter(args[6], args[7], ParameterType.RequestBody);
                    }
                    System.IO.File.AppendAllText("log.txt", "check before call");
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    IRestResponse response = client.Execute(request);
                    Console.WriteLine(response.Content);
                    System.IO.File.AppendAllText("log.txt", response.Content);
                }
            } catch (WebException ex) {
                // This handler reads the error response's body and prints it to the console.
                System.IO.File.AppendAllText("log1.txt", ex.Message);
                using (Stream stream = ex.Response.GetResponseStream()) {
                    using (StreamReader reader = new StreamReader(stream)) {
                        Console.WriteLine(reader.ReadToEnd());
                        System.IO.File.AppendAllText("log2.txt", ex.Message);
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
                System.IO.File.AppendAllText("log3.txt", ex.Message);
            }
        }
    }
}
