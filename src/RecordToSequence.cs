using UnityEngine;
using System.IO;

using UnityEngine.UI;

/// <summary>
/// Records numbered PNG frames while record is on, and takes one-off screenshots when screenshot is
/// set.
/// </summary>
public class RecordToSequence : MonoBehaviour {
    public Camera camera;
    public int frameRate = 24;
    public int scale = 2;
    public bool record = false;
    public bool screenshot = false;
    public bool capture = true;

    public Canvas canvas;

    [ReadOnly]
    public int lastFrame = 0;

    private bool _correctCanvas = false;
    private bool _wasRecording = false;
    private bool _restoreCanvas = false;

    private string _suffix = string.Empty;

    // Sound cues
    private string soundCues = string.Empty;


    void Start() {
        // A fixed capture framerate makes game time advance by 1/frameRate per frame, so frames
        // stay evenly spaced however slow saving is. It is set only while recording.
        Time.captureFramerate = record ? frameRate : 0;
        lastFrame = 0;
        // Starting as not recording makes the first Update run the start-recording step when
        // record is already on, and no stop-recording step when it is off.
        _wasRecording = false;
    }

    void OnEnable() {
        if(!canvas) {
            canvas = GameObject.FindObjectOfType<Canvas>();
        }
    }

	void Update () {
        if(_restoreCanvas) {
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            _restoreCanvas = false;
        }

        if(record) {
            if(!_wasRecording) {
                _suffix = System.DateTime.Now.ToString("yyyyMMdd-HHmm");

                Time.captureFramerate = frameRate;
                lastFrame = 0;
                _correctCanvas = false;

                // A screen-space camera canvas is switched to world space for the recording and
                // switched back only if this code changed it.
                if(canvas.renderMode == RenderMode.ScreenSpaceCamera) {
                    canvas.renderMode = RenderMode.WorldSpace;
                    _correctCanvas = true;
                } else {
                    _correctCanvas = false;
                }
            }

            _wasRecording = record;

            if(capture) {
                // Frame 7 of a run started at 14:05 gives record-<date>-1405-0007.png; runs
                // started in the same minute share a suffix.
                CaptureScreenshot(string.Format("C:/tmp/record-{1}-{0:0000}.png", lastFrame, _suffix), scale);
                lastFrame++;
            }
        } else {
            if(_wasRecording) {
                // Zero releases game time from the fixed capture rate.
                Time.captureFramerate = 0;
                _wasRecording = false;

                // Sound cues are written once when recording stops, as "frame-clipName " pairs,
                // and cleared for the next recording.
                File.WriteAllText(string.Format("C:/tmp/record-{0}-audio.txt", _suffix), soundCues);
                soundCues = string.Empty;

                if(_correctCanvas) {
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                }
            }
        }


        if(screenshot) {
            bool canvasOverriden = false;
            if(canvas.renderMode == RenderMode.ScreenSpaceCamera) {
                canvas.renderMode = RenderMode.WorldSpace;
                canvasOverriden = true;
            } else {
                canvasOverriden = false;
            }

            string suffix = System.DateTime.Now.ToString("yyyyMMdd-HHmm");
            // Uses the frame count, so each screenshot of the same minute gets a name of its own.
            CaptureScreenshot(string.Format("C:/tmp/screenshot-{1}-{0:0000}.png", Time.frameCount, suffix), scale);
            
            screenshot = false;

            // The shot is taken at the end of the frame, so the canvas is switched back at the
            // start of the next Update.
            if(canvasOverriden) {
                _restoreCanvas = true;
            }
        }
	}

    public void SoundFactoryEvent(AudioClip clip) {
        // If we're not recording or we have no clip, abort
        if(!record || clip == null) return;

        // Tags each clip with the frame number that will be captured next.
        soundCues += string.Format("{0}-{1} ", lastFrame, clip.name);
    }

    void SaveTexture(Texture2D argTexture, string argPath) {
        // create a file and write the texture data to it
        byte[] fileData = argTexture.EncodeToPNG();
        FileStream fileStream = new FileStream(argPath, FileMode.OpenOrCreate, FileAccess.Write);
        BinaryWriter writer = new BinaryWriter(fileStream);

        for(int i = 0; i < fileData.Length; i++) {
            writer.Write(fileData[i]);
        }

        writer.Close();
    }

    void CaptureScreenshot(string name, int superSize) {
        ScreenCapture.CaptureScreenshot (name, superSize);
    }
}
