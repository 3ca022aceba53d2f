/*
 * Tests acoustic fingerprint lookups, both through the library call getPUID and through the
 * CGenPUID program, with requests going through the local server that StandIn.Start sets up as
 * proxy. Wav writes tone files of a chosen length, channel count and sample size to serve as
 * input. The first test runs the program under mono with http_proxy pointing at that server,
 * compares the PUID it prints with the library's PUID for the same file, and checks that
 * MipRequest's query string keeps '+' and '&'. The second test captures Console.Out to read the
 * error line printed for each bad input.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Web;
using ImGenPUID;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Fingerprints (009 ImGenPUID through libofa, and the program 016 CGenPUID) on the web stand-in.
    /// </summary>
    public class ImGenPUIDTests
    {
        /// <summary>
        /// A WAV of a tone at the frequency: the seconds, the channels and the bits per sample asked.
        /// </summary>
        internal static string Wav(double frequency, int seconds, int channels, int bits)
        {
            // The name is built from the arguments, so identical calls write to the same temp file
            // and overwrite it.
            string file = Path.Combine(Path.GetTempPath(), string.Format("tone-{0}-{1}-{2}-{3}.wav", frequency, seconds, channels, bits));
            // The sample data size is seconds × 44100 × channels × bytes per sample, so 20 s of
            // 16-bit stereo gives 20 × 44100 × 2 × 2 = 3,528,000 bytes.
            int rate = 44100, bytes = bits / 8, dataSize = seconds * rate * channels * bytes;
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                // Writes the RIFF header, whose size field counts everything after its own 8
                // bytes: 36 bytes of headers plus the data.
                writer.Write("RIFF".ToCharArray()); writer.Write(36 + dataSize); writer.Write("WAVEfmt ".ToCharArray());
                // A 16-byte fmt chunk follows, with format 1 (PCM), the channel count and the
                // sample rate, and the short casts give the 2-byte fields the format requires.
                writer.Write(16); writer.Write((short)1); writer.Write((short)channels); writer.Write(rate);
                // Next come the byte rate, the block align (bytes per frame) and the bits per
                // sample.
                writer.Write(rate * channels * bytes); writer.Write((short)(channels * bytes)); writer.Write((short)bits);
                writer.Write("data".ToCharArray()); writer.Write(dataSize);
                for (int i = 0; i < seconds * rate; i++)
                {
                    // A sine at the given frequency whose loudness swings between 0.2 and 1.0 of
                    // full scale over a two-second period, because 0.6 + 0.4 × sin(π·t) ranges
                    // from 0.2 to 1.0.
                    double value = Math.Sin(2 * Math.PI * frequency * i / rate) * (0.6 + 0.4 * Math.Sin(Math.PI * i / rate));
                    for (int c = 0; c < channels; c++)
                    {
                        // 16-bit samples are signed and scaled to ±12000, while 8-bit WAV samples
                        // are unsigned around 128 and scaled to ±100, giving 28 to 228.
                        if (bits == 16)
                            writer.Write((short)(value * 12000));
                        else
                            writer.Write((byte)(128 + value * 100));
                    }
                }
            }
            return file;
        }

        [Fact]
        public void CGenPUID_PrintsTheWavsPuid()
        {
            WebServices.Server server = StandIn.Start();
            string wav = Wav(440, 20, 2, 16);
            // The paths are quoted so that spaces in them survive, and the program runs under mono
            // from the test output folder.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CGenPUID.exe") + "\" \"" + wav + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // The child process doesn't get this process's WebRequest.DefaultWebProxy, so the
            // proxy is handed over through an environment variable.
            start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + server.Port;
            string printed;
            using (Process program = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full output pipe can't stall
                // the program.
                printed = program.StandardOutput.ReadToEnd().Trim();
                program.WaitForExit();
            }
            Guid puid;
            Assert.True(Guid.TryParse(printed, out puid), printed);
            // The same sound gets the same PUID, another sound another one.
            Assert.Equal(printed, IMGenPUID.getPUID(wav));
            // A different pitch, and mono instead of stereo.
            string other = IMGenPUID.getPUID(Wav(523.25, 20, 1, 16));
            Assert.True(Guid.TryParse(other, out puid), other);
            Assert.NotEqual(printed, other);

            // A print's '+' and metadata's '&' reach the service whole.
            MipRequest request = new MipRequest();
            request.Fingerprint = "AQ+b/9==";
            request.Artist = "Simon & Garfunkel";
            // Parsing the query string decodes it, so getting the exact values back shows that
            // both characters were escaped in the request.
            NameValueCollection fields = HttpUtility.ParseQueryString(request.GetRequestString());
            Assert.Equal("AQ+b/9==", fields["fpt"]);
            Assert.Equal("Simon & Garfunkel", fields["art"]);
        }

        [Fact]
        public void GetPUID_PrintsTheErrorAndGivesEmptyForAMissingOrUnsupportedFile()
        {
            // Only the proxy setup is needed here, so the returned server is ignored.
            StandIn.Start();
            string notWav = Path.Combine(Path.GetTempPath(), "not-a.wav");
            File.WriteAllText(notWav, "this is no RIFF header, nor anything like one");
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            // getPUID reports errors on the console, so the output is redirected, and the finally
            // block restores it even when an assertion throws.
            Console.SetOut(printed);
            try
            {
                Assert.Equal("", IMGenPUID.getPUID(Path.Combine(Path.GetTempPath(), "missing.wav")));
                Assert.Equal("", IMGenPUID.getPUID(notWav));
                // This 8-bit file is a valid WAV but is rejected for its sample size.
                Assert.Equal("", IMGenPUID.getPUID(Wav(440, 2, 1, 8)));
            }
            finally
            {
                Console.SetOut(console);
            }
            // The output holds one line per failing call, in the order the calls were made.
            string[] lines = printed.ToString().Trim().Split('\n');
            Assert.Equal(3, lines.Length);
            Assert.Contains("missing.wav doesn't exist", lines[0]);
            Assert.Contains("(Not a wav file)", lines[1]);
            Assert.Contains("(Only sample rate of 16 bits is supported)", lines[2]);
        }
    }
}
