using UnityEngine;

public class LipSync : MonoBehaviour {
    //the componenet you are animating
    public Transform mouth;
    public AudioSource audioSource;

    //opens the mouth depending on the amplitude
    public float amplitudeFactor = 6;

    //new mouth positions/rotation per second
    public float updatesPerSecond = 60.0f;

    // offset -> noise filter lowerbound angle
    public float minOffsetFilter = 0F;

    // offset -> noise filter upperbound angle
    public float maxOffsetFilter =300f;

    //frequency macro ranges
    //inverse of mouth opening
    public int frqLow = 50, frqHigh = 1500;

    //smooth mouthmovement a bit
    public int smoothBufferSize = 6;

    //active only when audiosource is playing
    public bool onlyOnSoundIsPlaying = false;

    //componenet of the animated character to determine when to synchro mouth
    public Animation animation;
    /*syncs only when an animation with this name is playing, 
     * should only be used
     * for animations like idle, because of 
     * bad offset behaviour */
    public string onlyOnAnimationContainsThis = "talk";

    //helps syncing when smooth buffer is played multiple times
    private float afterSpeechDelay = 0.3f;

    //number of samples of the audio spectrum
    private int nSamples = 256;

    //max frequency of the audio sample
    private int fMax = 24000;

    //Correction factor for amplitude
    private float amplitudeCorrection_German = 0.6f;
    private float amplitudeCorrection_English = 1;
    private float currentAmplitudeCorrection;

    //contains amplitudes data of the audio source file
    private float[] freqData;

    //initial mouth rotation
    private Vector3 localMouthStart;

    //contains mouth openings of successive senconds
    private float lastUpdateTime = 0;
    private float[] smoothBuffer;
    private int smoothBufferIter = 0;

    private MynosGame mynosGame;
   
    //returns amplitude between two fequencies
    private float BandVol(float fLow, float fHigh) {
        // fLow is kept between 20 Hz and fMax, and fHigh between fLow and fMax.
        fLow = Mathf.Clamp(fLow, 20, fMax);// limit low...
        fHigh = Mathf.Clamp(fHigh, fLow, fMax); // and high frequencies

        // get the actual audio spectrum data
        audioSource.GetSpectrumData(freqData, 0, FFTWindow.BlackmanHarris);

        // Bin index = f * nSamples / fMax. With 256 samples over 24000 Hz, each bin is 93.75 Hz,
        // so 50 Hz maps to bin 0 and 1500 Hz to bin 16.
        var n1 = (int) Mathf.Floor(fLow * nSamples / fMax);
        var n2 = (int) Mathf.Floor(fHigh * nSamples / fMax);
        float sum = 0;

        // average the volumes of frequencies fLow to fHigh
        for (var i = n1; i <= n2; i++) {
            sum += freqData [i];
        }

        // The +1 is needed because both end bins are included: bins 0 to 16 are 17 bins.
        return sum / (n2 - n1+1);
    }

    private void GetMynosGame() {
        if (mynosGame == null) {
            Object foundGame = FindObjectOfType(typeof(MynosGame));
            if (foundGame != null) {
                mynosGame = (MynosGame)foundGame;
            }
        }
    }

	// Use this for initialization
	void Start () {
        localMouthStart = mouth.localRotation.eulerAngles;
        freqData = new float[nSamples];
        // The buffer is sized once here, so smoothBufferSize must be at least 1 by Start.
        smoothBuffer = new float[smoothBufferSize];
        lastUpdateTime = Time.time;
	}
	
	// Update is called after all objects were updated
	void LateUpdate () {
        GetMynosGame();
        if (mynosGame != null) {
            // Other languages, or no MynosGame, keep the previous factor. It starts at 0, which
            // keeps the mouth shut.
            if (mynosGame.VoiceLanguage.ToLower() == "german") {
                currentAmplitudeCorrection = amplitudeCorrection_German;
            } else if (mynosGame.VoiceLanguage.ToLower() == "english") {
                currentAmplitudeCorrection = amplitudeCorrection_English;
            }
        }
        
        //exec solo when animation with name in list is playing
        //and, if chosen, when audioSource Sound is actually playing
        if (checkForPlayingAnimation(onlyOnAnimationContainsThis) &&
            (audioSource.isPlaying || !onlyOnSoundIsPlaying)) {
            //get new updates per second from the frame 
            if (Time.time - lastUpdateTime >= 1 / updatesPerSecond) {
                lastUpdateTime = Time.time;

                //get amplitude and write into buffer
                if (audioSource.isPlaying) {
                    // Example: band volume 0.01 * 6 * 0.6 = 0.036. With the default filter of
                    // 0..300, the scale is 1, giving 0.036 * 57.3, about 2.1 degrees.
                    smoothBuffer[smoothBufferIter] = 
                        (57.29578f * //rad to deg
                         Mathf.Clamp( //no clipping for too big values
                                    BandVol(frqLow, frqHigh) * //extract amplitude in macro frq-band
                                    (amplitudeFactor * currentAmplitudeCorrection), //factor for final mouth opening
                         minOffsetFilter, maxOffsetFilter) //clipping values for offset bandfilter
                          - minOffsetFilter) 
                                * (maxOffsetFilter / (maxOffsetFilter - minOffsetFilter));  //scale after offset bandfilter   
                    smoothBufferIter = (smoothBufferIter + 1) % smoothBufferSize; //next buffer index
                }
                else { //close mouth if sound his finished
                    smoothBuffer[smoothBufferIter] = 0;
                    smoothBufferIter = (smoothBufferIter + 1) % smoothBufferSize; //next buffer index
                }
            }

            //get average mouthopening in the buffer
            float mouthOpening = 0;
            foreach (var element in smoothBuffer) {
                mouthOpening += element;
            }
            // The opening is averaged over all slots, so a single sample in a 6-slot buffer shows
            // as one sixth.
            mouthOpening /= smoothBufferSize;

            // Ansteuerung der Mouth durch den mouth Punkt
            mouth.localRotation = Quaternion.Euler(localMouthStart + new Vector3(0.0f, 0.0f, mouthOpening));
        } else {
            //Close mouth and update smoothBufferIter to avoid jumps
            smoothBuffer[smoothBufferIter] = 0;
            smoothBufferIter = (smoothBufferIter + 1) % smoothBufferSize; //next buffer index
            //update for a short time after speech
            if (Time.time < lastUpdateTime + afterSpeechDelay) {
                float mouthOpening = 0;
                foreach (float o in smoothBuffer) {
                    mouthOpening += o;
                }
                mouthOpening /= smoothBufferSize;
                mouth.localRotation = Quaternion.Euler(localMouthStart + new Vector3(0.0f, 0.0f, mouthOpening));
            }
        }

    }

    //checks whether one of the given animation names is playing
    private bool checkForPlayingAnimation(string animationName) {
        // A comma-separated list, matched by substring against enabled states: "talk" matches
        // "talk_angry". An empty name or no Animation always passes.
        string[] animationNames = animationName.Split(',');
        if (animationName == string.Empty || animation == null) { return true; }
        foreach (string name in animationNames) {
            foreach (AnimationState a in animation) {
                if (a.name.Contains(name) && a.enabled == true) {
                    return true;
                }
            }
        }
        return false;
    }
}
