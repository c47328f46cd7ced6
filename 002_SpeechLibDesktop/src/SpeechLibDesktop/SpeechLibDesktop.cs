/*
 * Wraps a SAPI SpVoice so callers can set volume, rate and a voice index as plain integers and
 * then speak text either blocking or in the background. The settings are only stored in fields,
 * and each SayAsync or SaySync call copies them onto the voice, so a change takes effect on the
 * next utterance. Four voice events (stream start, stream end, sentence and word) are passed on to
 * public EventHandler events. Dispose detaches those handlers, purges queued speech and drops the
 * voice.
 */
using System;
using System.Runtime.CompilerServices;
using SpeechLib;


namespace SpeechLibDesktop{

  public class SpeechLibDesktop:IDisposable
  {
    private SpVoice vox;
    private int iSpeechRate;
    private int iVoice;
    private int iVoices;
    private int iVolume;

    private EventHandler startedSpeakingHandler;
    private EventHandler endedSpeakingHandler;
    private EventHandler endedSentenceHandler;
    private EventHandler endedWordHandler;

    public SpeechLibDesktop()
    {
      vox = new SpVoice();
      iVolume = vox.Volume;
      iSpeechRate = vox.Rate;
      iVoice = 0;
      // The voice count is taken once here, so voices installed later are not reflected in Voices.
      iVoices = vox.GetVoices("","").Count;

      vox.StartStream += new _ISpeechVoiceEvents_StartStreamEventHandler(StartedEvent);
      vox.EndStream += new _ISpeechVoiceEvents_EndStreamEventHandler(EndedEvent);
      vox.Sentence += new _ISpeechVoiceEvents_SentenceEventHandler(SentenceEvent);
      vox.Word += new _ISpeechVoiceEvents_WordEventHandler(WordEvent);
    }

    /// <summary>
    /// No range check is done; the value is handed to vox.Rate at speak time, and any error that
    /// raises is swallowed by the Say methods.
    /// </summary>
    public int SpeechRate
    {
      get
      {
        return iSpeechRate;
      }

	  set
	  {
        iSpeechRate = value;
      }
    }

    /// <summary>
    /// Zero-based index into the list of installed voices, resolved again on every Say call.
    /// </summary>
    public int Voice
    {
      get
      {
        return iVoice;
      }

	  set
	  {
        iVoice = value;
      }
    }

    public int Voices
    {
      get
      {
        return iVoices;
      }
    }

    
    public int Volume
    {
      get
      {
        return iVolume;
      }
	  set
	  {
        iVolume = value;
      }	  
    }
    
    public double DLLVersion
    {
      get
      {
	    return 1.1;
	  }
    }      
	  
	
	
	//events and methods
    public event EventHandler StartedSpeaking
    {
      // Synchronized locks on this instance, so adding and removing handlers from different
      // threads does not lose any of them.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        startedSpeakingHandler += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        startedSpeakingHandler -= value;
      }
    }

    public event EventHandler EndedSpeaking
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        endedSpeakingHandler += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        endedSpeakingHandler -= value;
      }
    }  
    

    public event EventHandler EndedSentence
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        endedSentenceHandler += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        endedSentenceHandler -= value;
      }
    }  
      
      	  
    public event EventHandler EndedWord
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        endedWordHandler += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        endedWordHandler -= value;
      }
    }    
    
    
    
    

    // event StartedSpeaking
    private void StartedEvent(int streamNumber, object streamPosition)
    {
      if(startedSpeakingHandler != null)
	  {
	    
	    // The sender is an object array holding this instance and the event name, and the
	    // EventArgs is null, so handlers must unpack the array and must not read e.
	    startedSpeakingHandler(new object[] { this, "StartedSpeaking" }, null);
	  }
    }
	  
	  
    // event EndedSpeaking    
    private void EndedEvent(int streamNumber, object streamPosition)
    {
      if(endedSpeakingHandler != null)
	  {
	    
	    endedSpeakingHandler(new object[] { this, "EndedSpeaking" }, null);
	  }
    }	  	  
	  
	  
    // event EndedSentence    
    private void SentenceEvent(int streamNumber, object streamPosition, int characterPosition, int length)
    {
      if(endedSentenceHandler != null)
	  {
	    // The character position and length from SAPI are dropped; subscribers only learn that the
	    // event occurred.
	    endedSentenceHandler(new object[] { this, "EndedSentence" }, null);
	  }
    }	  	  	  
	  
	  
    // event EndedWord    
    private void WordEvent(int streamNumber, object streamPosition, int characterPosition, int length)
    {
      if(endedWordHandler != null)
	  {
	    endedWordHandler(new object[] { this, "EndedWord" }, null);
	  }
    }	  	  	  

	  
    //method SayAsync	  
    public void SayAsync( string Txt )
    {
      try
	  {	     
        vox.Volume = iVolume; 
        vox.Rate = iSpeechRate;
	    // An index outside the voice list throws here, for example Voice 2 with two voices
	    // installed, so nothing is spoken.
	    vox.Voice = vox.GetVoices("","").Item(iVoice);		
        // Returns at once while speech continues; EndedSpeaking signals when it is done.
        vox.Speak(Txt,SpeechVoiceSpeakFlags.SVSFlagsAsync); //spoken async
      }
	   
      catch
	  {		
		//got errors -> do nothing
      }
    }
	  

    //method SaySync
    public void SaySync( string Txt )
    {
      try
	  {
        vox.Volume = iVolume; 
        vox.Rate = iSpeechRate;	  
        vox.Voice = vox.GetVoices("","").Item(iVoice);		
        // Blocks the calling thread until the whole text has been spoken.
        vox.Speak(Txt,SpeechVoiceSpeakFlags.SVSFDefault); //wait for text spoken
      }
	   
      catch
	  {		
		//got errors -> do nothing
      }
    }

    public void Dispose()
    {
		vox.StartStream -= new _ISpeechVoiceEvents_StartStreamEventHandler(StartedEvent);
		vox.EndStream -= new _ISpeechVoiceEvents_EndStreamEventHandler(EndedEvent);
		vox.Sentence -= new _ISpeechVoiceEvents_SentenceEventHandler(SentenceEvent);
		vox.Word -= new _ISpeechVoiceEvents_WordEventHandler(WordEvent);
		// Speaking empty text with the purge flag stops any asynchronous speech still queued.
		vox.Speak("", SpeechVoiceSpeakFlags.SVSFlagsAsync | SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak); //drops the queued async speech
		// After this, any Say call hits a null voice, and the catch turns that into a silent
		// no-op.
		vox = null;
	}   
  }
}
