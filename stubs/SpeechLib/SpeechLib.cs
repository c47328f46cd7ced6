// Stand-in for Windows' SAPI speech interop (SpeechLib, the COM interop for
// "Microsoft Speech Object Library"), which cannot be had off Windows. It keeps
// only the members SpeechLibDesktop uses, and does the real work with espeak-ng:
// the voices are espeak-ng's (`espeak-ng --voices`, in its order), and each Speak
// writes the text, spoken with the chosen voice, volume and rate, to a new WAV
// file speech_NNNN.wav in $SPEECHLIB_OUTPUT_DIR (default: <temp>/SpeechLib).
// Events are raised from the text on the thread doing the speaking (the caller's for
// SVSFDefault, a background one for SVSFlagsAsync): StartStream, espeak-ng runs, then
// per sentence its Word events followed by a Sentence event, then EndStream.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SpeechLib
{
  [Flags]
  public enum SpeechVoiceSpeakFlags
  {
    SVSFDefault = 0,   // synchronous: returns when the text has been spoken
    SVSFlagsAsync = 1, // asynchronous: queued, spoken on a background thread
    SVSFPurgeBeforeSpeak = 2  // the queued async speeches that have not started are dropped
  }

  public delegate void _ISpeechVoiceEvents_StartStreamEventHandler(int StreamNumber, object StreamPosition);
  public delegate void _ISpeechVoiceEvents_EndStreamEventHandler(int StreamNumber, object StreamPosition);
  public delegate void _ISpeechVoiceEvents_SentenceEventHandler(int StreamNumber, object StreamPosition, int CharacterPosition, int Length);
  public delegate void _ISpeechVoiceEvents_WordEventHandler(int StreamNumber, object StreamPosition, int CharacterPosition, int Length);

  // A voice token; Id is the espeak-ng voice file (e.g. "gmw/en-US") given to -v.
  public class SpObjectToken
  {
    public SpObjectToken(string id) { Id = id; }
    public string Id { get; private set; }
    public override string ToString() { return Id; }
  }

  public class ISpeechObjectTokens
  {
    private readonly List<SpObjectToken> tokens;
    internal ISpeechObjectTokens(List<SpObjectToken> tokens) { this.tokens = tokens; }
    public int Count { get { return tokens.Count; } }
    public SpObjectToken Item(int Index) { return tokens[Index]; }
  }

  public class SpVoice
  {
    private static readonly object gate = new object();
    private static List<SpObjectToken> voices;
    private static int fileNumber = -1;

    private readonly object queueGate = new object();
    private Task queue = Task.FromResult(0);   // async Speaks run one after another
    private int streamNumber;
    private int purged;   // queued async speeches up to this stream number are dropped
    private int volume = 100;
    private int rate;

    public event _ISpeechVoiceEvents_StartStreamEventHandler StartStream;
    public event _ISpeechVoiceEvents_EndStreamEventHandler EndStream;
    public event _ISpeechVoiceEvents_SentenceEventHandler Sentence;
    public event _ISpeechVoiceEvents_WordEventHandler Word;

    public int Volume
    {
      get { return volume; }
      set { if (value < 0 || value > 100) throw new ArgumentOutOfRangeException("Volume"); volume = value; }
    }

    public int Rate
    {
      get { return rate; }
      set { if (value < -10 || value > 10) throw new ArgumentOutOfRangeException("Rate"); rate = value; }
    }

    public SpObjectToken Voice { get; set; }

    // The attribute filters are ignored: all of espeak-ng's voices are returned.
    public ISpeechObjectTokens GetVoices(string RequiredAttributes, string OptionalAttributes)
    {
      lock (gate)
      {
        if (voices == null)
        {
          var list = new List<SpObjectToken>();
          string[] lines = RunEspeak("--voices", null).Split('\n');
          for (int i = 1; i < lines.Length; i++)   // line 0 is the column header
          {
            string[] f = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (f.Length >= 5) list.Add(new SpObjectToken(f[4]));
          }
          voices = list;
        }
        return new ISpeechObjectTokens(voices);
      }
    }

    public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
    {
      Text = Text ?? "";
      // Settings and the file are fixed when Speak is called, as SAPI queues them.
      // Volume 0-100 is espeak's -a 0-100 (SAPI's default 100 = espeak's default;
      // -a 200 reaches full scale). Rate: SAPI steps are x 3^(1/10), 0 = 175 wpm.
      string args = (Voice != null ? "-v " + Voice.Id + " " : "") + "-a " + volume
        + " -s " + (int)Math.Round(Math.Max(80, Math.Min(450, 175 * Math.Pow(3, rate / 10.0))))
        + " -b 1 --stdin -w ";
      string file = NextFile();
      int stream;
      lock (queueGate)
      {
        stream = ++streamNumber;
        if ((Flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0)
        {
          purged = stream - 1;
          if (Text.Length == 0) return stream;   // a purge alone says nothing
        }
        if ((Flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) != 0)
          queue = queue.ContinueWith(t => { if (stream > purged) Work(stream, Text, args, file); }, TaskContinuationOptions.LongRunning);
      }
      // A synchronous Speak does not wait for queued async ones: Dbasic runs the program
      // on its UI thread and hands events from other threads to it with Control.Invoke,
      // so waiting here for an async speak (whose events wait for this thread) deadlocks.
      if ((Flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0) Work(stream, Text, args, file);
      return stream;
    }

    private void Work(int stream, string text, string args, string file)
    {
      var start = StartStream; if (start != null) start(stream, 0);
      RunEspeak(args + "\"" + file + "\"", text);
      // audio after the WAV header; espeak-ng writes no file for a text with nothing to say
      long bytes = File.Exists(file) ? Math.Max(0, new FileInfo(file).Length - 44) : 0;
      // StreamPosition here is estimated by spreading the audio bytes evenly over the characters,
      // while SAPI reports the real offset in the audio stream. For example, 8800 bytes for a
      // 44-character text puts character 10 at byte 2000.
      Func<int, object> at = c => text.Length == 0 ? 0 : bytes * c / text.Length;
      foreach (Match s in Regex.Matches(text, @"\S.*?(?:[.!?]+(?=\s|$)|$)", RegexOptions.Singleline))
      {
        foreach (Match w in Regex.Matches(s.Value, @"\w+(?:[.,'’]\w+)*"))
        {
          var word = Word; if (word != null) word(stream, at(s.Index + w.Index), s.Index + w.Index, w.Length);
        }
        var sentence = Sentence; if (sentence != null) sentence(stream, at(s.Index), s.Index, s.Length);
      }
      var end = EndStream; if (end != null) end(stream, bytes);
    }

    private static string NextFile()
    {
      string dir = Environment.GetEnvironmentVariable("SPEECHLIB_OUTPUT_DIR");
      if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "SpeechLib");
      lock (gate)
      {
        Directory.CreateDirectory(dir);
        if (fileNumber < 0)   // carry on after the files of earlier runs
        {
          fileNumber = 0;
          foreach (string f in Directory.GetFiles(dir, "speech_*.wav"))
          {
            int n;
            if (int.TryParse(Path.GetFileNameWithoutExtension(f).Substring(7), out n)) fileNumber = Math.Max(fileNumber, n);
          }
        }
        return Path.Combine(dir, "speech_" + (++fileNumber).ToString("0000") + ".wav");
      }
    }

    private static string RunEspeak(string args, string input)
    {
      var psi = new ProcessStartInfo("espeak-ng", args) { UseShellExecute = false,
        RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process p = Process.Start(psi))
      {
        byte[] data = new UTF8Encoding(false).GetBytes(input ?? "");
        p.StandardInput.BaseStream.Write(data, 0, data.Length);
        p.StandardInput.Close();
        Task<string> err = p.StandardError.ReadToEndAsync();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new InvalidOperationException("espeak-ng " + args + ": " + err.Result.Trim());
        return output;
      }
    }
  }
}
