using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DorvaVex
{
    public static class ExternalProcess
    {
        /// <summary>
        /// With waitForExit true the call waits for the process to exit, logs its output and
        /// closes it. Otherwise it returns the running process with output still redirected. It
        /// returns null when starting the process fails.
        /// </summary>
        public static Process Run(string file, string args, bool waitForExit = true)
        {
            var log = Log4NetUtil.GetLogger(MethodBase.GetCurrentMethod());
            log.Info($"file: {file}");
            log.Info($"args: {args}");

            try
            {
                var proc = new Process();
                proc.StartInfo.FileName = file;
                proc.StartInfo.Arguments = args;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                proc.StartInfo.StandardOutputEncoding = Log4NetUtil.Encoding;
                proc.StartInfo.StandardErrorEncoding = Log4NetUtil.Encoding;
                proc.StartInfo.WorkingDirectory = new FileInfo(file).DirectoryName;

                proc.Start();

                if (waitForExit)
                {
                    // Both redirected streams are read while the child runs, so a child that fills
                    // a pipe buffer can't hang the wait.
                    var outputText = proc.StandardOutput.ReadToEndAsync();
                    var errorText = proc.StandardError.ReadToEndAsync();
                    proc.WaitForExit();

                    var output = proc.StandardOutput;
                    var bytes = output.CurrentEncoding.GetBytes(outputText.Result);

                    if (bytes.Count() > 0)
                    {
                        log.Info(Log4NetUtil.Translate(output.CurrentEncoding, bytes));
                    }

                    var error = proc.StandardError;
                    bytes = error.CurrentEncoding.GetBytes(errorText.Result);

                    if (bytes.Count() > 0)
                    {
                        log.Error(Log4NetUtil.Translate(error.CurrentEncoding, bytes));
                    }

                    proc.Close();
                }

                return proc;
            }
            catch (Exception ex)
            {
                log.Error(string.Empty, ex);
                return null;
            }
        }
    }
}
