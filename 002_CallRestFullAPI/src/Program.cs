/*
 * Runs a single HTTP call described by command-line arguments, prints the reply to the console and
 * appends progress and replies to text files in the current directory. Argument 0 is the URL and
 * argument 1 the method. With six or more arguments a POST goes through HttpWebRequest with a
 * header, content type and body, while a GET goes through WebClient. With four or five arguments
 * only GET is handled, through RestSharp with one header; with two or three, a GET is a plain
 * WebClient download. Failures end in the catch blocks at the bottom, which print a message or the
 * server's error body.
 */
using RestSharp;
using System;
using System.IO;
using System.Net;

namespace CallRestFullAPI
{
    class Program
    {
        /// <summary>
        /// Argument layout: 0 URL, 1 method, 2 header name, 3 header value, 4 content type for POST
        /// or a "1" flag for the short GET, 5 body text or file path, 6 the "1" flag for POST.
        /// </summary>
        static void Main(string[] args)
        {
            // Counts how far the short-argument path got before a failure, and the catch blocks
            // prefix their log lines with it; for example, a five-argument GET whose fifth
            // argument is not "1" reaches 6.
            int noout = 0;
            try
            {
                // Builds a log line from arguments 0, 1, 2 and 4 joined with no separator;
                // argument 3, the header value, is replaced by "***" so it never reaches log1.txt.
                string loga1 = "";
                if (args.Length > 0)
                {
                    loga1 += args[0];
                }
                if (args.Length > 1)
                {
                    loga1 += args[1];
                }
                if (args.Length > 2)
                {
                    loga1 += args[2];
                }
                if (args.Length > 3)
                {
                    loga1 += "***";
                }
                if (args.Length > 4)
                {
                    loga1 += args[4];
                }
                noout++;
                File.AppendAllText("log1.txt", loga1);
                // Six or more arguments select the full path; fewer fall to the else branch below.
                if (args.Length >= 6)
                {

                    if (args[1].ToLower().Trim() == "post")
                    {
                        File.AppendAllText("log.txt", "Post");
                        // Process-wide setting read by later HttpWebRequest and WebClient calls,
                        // so it must be set before the request is created.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        // Makes the POST send an Expect: 100-continue header and wait for the
                        // server's go-ahead before sending the body.
                        ServicePointManager.Expect100Continue = true;
                        //Create Request Object
                        var request = (HttpWebRequest)WebRequest.Create(args[0]);
                        //Assign HTTP Method
                        if (args[4].Length > 0)
                        {
                            // An empty content type leaves the request's default in place.
                            request.ContentType = args[4];
                        }
                        request.Method = "POST";
                        // Closes the connection after this single response instead of keeping it
                        // for reuse.
                        request.KeepAlive = false;

                        //Request Header
                        request.Headers.Add(args[2], args[3]);
                        File.AppendAllText("log.txt", "Check Header");
                        //Create Request Data
                        if (args[5].Length > 0)
                        {
                            // Argument 5 is tried as a file path first; if no such file exists,
                            // the argument text itself is sent as the body, and an empty argument
                            // sends no body at all.
                            if (!File.Exists(args[5]))
                            {
                                // ContentType, Method and headers are set before the body is written
                                // and kept after it: they may go out only at GetResponse().
                                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                                {
                                    streamWriter.Write(args[5]);
                                    streamWriter.Flush();
                                    streamWriter.Close();
                                }
                            }
                            else
                            {

                                // The whole file is read into memory and written as the body.
                                string dat = File.ReadAllText(args[5]);
                                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                                {
                                    streamWriter.Write(dat);
                                    streamWriter.Flush();
                                    streamWriter.Close();
                                }
                            }
                            // Logs the path or the literal body text, whichever argument 5 held.
                            File.AppendAllText("log.txt", args[5]);
                        }
                        try
                        {
                            //Read Response
                            // Non-success status codes throw a WebException here and are caught by
                            // the inner handler, so the outer handler's reply-body printing does
                            // not apply to POST.
                            var response = (HttpWebResponse)request.GetResponse();
                            using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                            {
                                //Display Response
                                var result = streamReader.ReadToEnd();

                                
                                // Argument 6 equal to "1" prints the response headers before the
                                // body; any other value or a missing argument prints the body
                                // alone.
                                if (args.Length > 6)
                                {
                                    if (args[6] == "1")
                                    {

                                        Console.WriteLine("Header:" + response.Headers + Environment.NewLine + "Body:" + result);
                                    }
                                    else
                                    {

                                        Console.WriteLine(result);
                                    }
                                }
                                else
                                {

                                    Console.WriteLine(result);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure from GetResponse onward is logged and printed here, so
                            // the outer handlers only see failures from earlier steps, such as
                            // opening the request stream or adding a header name the request
                            // rejects.
                            File.AppendAllText("log.txt", ex.Message);
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else if (args[1].ToLower().Trim() == "get")
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        // This GET ignores arguments 2 to 5, so no header is sent; a non-success
                        // status throws a WebException that reaches the outer handler, which
                        // prints the server's error body.
                        string responseString = new WebClient().DownloadString(args[0]);
                        Console.WriteLine(responseString);
                        File.AppendAllText("log.txt", responseString);
                    }
                    else
                    {
                        // Any method other than post or get with six or more arguments gets this
                        // fixed status reply.
                        Console.WriteLine("[{\"status\":\"101\",\"message\":\"Under construction.\"}]");
                    }
                }
                else
                {
                    noout++;
                    if (args.Length > 3)
                    {
                        noout++;
                        // With four or five arguments only get is handled; any other method falls
                        // through with no console output and no log line.
                        if (args[1].ToLower().Trim() == "get")
                        {
                            noout++;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                            // Arguments 2 and 3 become the single request header.
                            var client = new RestClient(args[0]);
                            client.Timeout = -1;
                            var request = new RestRequest(Method.GET);

                            request.AddHeader(args[2], args[3]);
                            IRestResponse response = client.Execute(request);
                            if (args.Length > 4)
                            {
                                noout++;
                                if (args[4] == "1")
                                {

                                    // Headers are listed one per line before the body when
                                    // argument 4 is "1"; only the other branch also writes the
                                    // body to log2.txt.
                                    Console.WriteLine("Header:" + string.Join(Environment.NewLine, response.Headers) + Environment.NewLine + "Body:" + response.Content);
                                }
                                else
                                {

                                    noout++;
                                    Console.WriteLine(response.Content);
                                    File.AppendAllText("log2.txt", response.Content);
                                }
                            }
                            else
                            {

                                Console.WriteLine(response.Content);
                            }

                        }
                    }
                    else if (args.Length > 1 && args[1].ToLower().Trim() == "get")
                    {

                        // Two or three arguments give the same header-less WebClient download as
                        // the six-argument GET, logged to log6.txt instead.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        string responseString = new WebClient().DownloadString(args[0]);
                        File.AppendAllText("log6.txt", responseString);
                        Console.WriteLine(responseString);
                    }
                    else
                    {
                        // Reached with zero or one argument, or with two or three when the method
                        // is not get.
                        File.AppendAllText("log4.txt", "[{\"status\":\"-1\",\"message\":\"Wrong Number of Args.\"}]");
                        Console.WriteLine("[{\"status\":\"-1\",\"message\":\"Wrong Number of Args.\"}]");
                    }
                }
            }
            catch (WebException ex)
            {
                // No response object means the request never got a reply, for example after a name
                // or connection failure, so only the message is printed.
                if (ex.Response == null)
                {
                    Console.WriteLine(ex.Message);
                    File.AppendAllText("log2.txt", noout + ex.Message);
                    return;
                }

                // The server did reply, with an error status; its body is printed so the caller
                // sees the server's own error text, while log2.txt gets only the counter and
                // message.
                using (Stream stream = ex.Response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    Console.WriteLine(reader.ReadToEnd());
                    File.AppendAllText("log2.txt", noout + ex.Message);
                }
            }
            catch (Exception ex)
            {

                // Other exceptions, including header errors and file read errors, go to log3.txt
                // with the counter prefix.
                Console.WriteLine(ex.Message);
                File.AppendAllText("log3.txt", noout + ex.Message);
            }
        }
    }
}
