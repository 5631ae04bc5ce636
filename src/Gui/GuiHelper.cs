/*
 * Abstract base for GUI components that place an element inside a 16:9 viewport fitted to the
 * screen when Awake runs. Subclasses call GetCorrectedPosition in their own Update to turn the
 * percent, absolute or height-relative settings into pixel coordinates, then shift them by the
 * alignment and the element's size. When saveDataToFile is set and the game runs in the editor,
 * each base Update writes the layout fields as name:value lines to a text file. The file's name
 * comes from the GameObject hierarchy, and ReadDataFromFile parses the same format back. The
 * viewport fields stay zero until Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


[ExecuteInEditMode]
public abstract class GuiHelper : MonoBehaviour
{
    /// <summary>
    /// Percent of viewport width by default, percent of viewport height when xPosConstantToHeight
    /// is set, or raw pixels when xPosAbsolute is set.
    /// </summary>
    public float xPosInScreenPercent;
    public float yPosInScreenPercent;
    public bool  xPosAbsolute;
    public bool  yPosAbsolute;
    public bool  xPosConstantToHeight;
    /// <summary>
    /// Used by the subclasses as the transform's local z.
    /// </summary>
    public float depth;

    public GuiElementAlignmentX alignmentX;
    public GuiElementAlignmentY alignmentY;

    public bool saveDataToFile;

    private float viewPortHeight;
    private float viewPortWidth;

    /// <summary>
    /// Fits the largest 16:9 box on the screen. For example, 1920x1200 (aspect 1.6) gives
    /// 1920x1080, and 2560x1080 (aspect about 2.37) gives 1920x1080.
    /// </summary>
    protected  void Awake()
    {
        float aspectRatio = (float) (Screen.width) / (float) (Screen.height);

        if (aspectRatio < (16.0f/9.0f))
        {
            //16:10
            viewPortWidth = (float) (Screen.width);
            viewPortHeight = (float) (Screen.width) * (9.0f/16.0f);
        }
        else
        {
            viewPortWidth = (float) (Screen.height) * (16.0f/9.0f);
            viewPortHeight = (float) (Screen.height);
        }
    }

    public float ViewportWidth
    {
        get { return viewPortWidth;}
    }

    public float ViewportHeight
    {
        get { return viewPortHeight;}
    }

    protected virtual  void Update()
    {
        // Fires every frame while enabled, so the file is rewritten each frame and always mirrors
        // the current inspector values.
        if (saveDataToFile && Application.isEditor)
        {
            SaveData();
        }
    }

    /// <summary>
    /// xPosConstantToHeight wins over xPosAbsolute, because its branch runs whenever it is set. On
    /// a 1920x1080 viewport, x=50 gives 960 normally and 540 with constant-to-height. No letterbox
    /// offset is added here.
    /// </summary>
    protected Vector2 GetCorrectedPosition()
    {
        float xPos = xPosInScreenPercent;
        float yPos = yPosInScreenPercent;
        if (!xPosAbsolute && !xPosConstantToHeight)
        {
            xPos *= viewPortWidth * 0.01f;
        }
        if (xPosConstantToHeight)
        {
            xPos *= viewPortHeight * 0.01f;
        }
        if (!yPosAbsolute)
        {
            yPos *= viewPortHeight * 0.01f;
        }

        return new Vector2(xPos, yPos);
    }

    /// <summary>
    /// Makes the configured point the element's right edge or centre, and its top edge or centre.
    /// Example: a 200-wide element with x=960 and center alignment starts at 860. Left and bottom
    /// alignment leave the position unchanged.
    /// </summary>
    protected Vector2 GetCorrectedPosition(float width, float height)
    {
        Vector2 pos = GetCorrectedPosition();

        if (alignmentX == GuiElementAlignmentX.right)
        {
            pos.x -= width;
        }
        else
            if (alignmentX == GuiElementAlignmentX.center)
            {
                pos.x -= width * 0.5f;
            }

        if (alignmentY == GuiElementAlignmentY.top)
        {
            pos.y -= height;
        }
            else if (alignmentY == GuiElementAlignmentY.center)
            {
                pos.y -= height * 0.5f;
            }

        return pos;
    }

    /// <summary>
    /// Writes one name:value line per layout field. Alignment and saveDataToFile are not written.
    /// Subclasses can override this to append their own lines.
    /// </summary>
    protected virtual string GetDataAsString()
    {
        string values = string.Empty;
        values += "xPosInScreenPercent:" + xPosInScreenPercent + "\n";
        values += "yPosInScreenPercent:" + yPosInScreenPercent + "\n";
        values += "xPosAbsolute:" + xPosAbsolute + "\n";
        values += "yPosAbsolute:" + yPosAbsolute + "\n";
        values += "xPosConstantToHeight:" + xPosConstantToHeight + "\n";
        values += "depth:" + depth + "\n";
        return values;
    }

    /// <summary>
    /// File.OpenRead throws if no file exists for the current hierarchy path. Each non-empty line
    /// is split at ':' into a field name and a value. Unknown names fall through to the default
    /// case and are ignored.
    /// </summary>
    public virtual void ReadDataFromFile()
    {
        string path = GetFilePath();
        FileStream file = File.OpenRead(path);
        StreamReader sr = new StreamReader(file);
        while (!sr.EndOfStream)
        {
            string line = sr.ReadLine();
            if (line.Length > 0)
            {
                string variableName = line.Split(':')[0];
                string variableValue = line.Split(':')[1];

                switch (variableName)
                {
                    case "xPosInScreenPercent":
                        // float.Parse and bool.Parse use the current culture, as the ToString
                        // calls in GetDataAsString do, so a round trip works on one machine.
                        xPosInScreenPercent = float.Parse(variableValue);
                    break;

                    case "yPosInScreenPercent":
                        yPosInScreenPercent = float.Parse(variableValue);
                    break;

                    case "xPosAbsolute":
                        xPosAbsolute = bool.Parse(variableValue);
                    break;

                    case "yPosAbsolute":
                        yPosAbsolute = bool.Parse(variableValue);
                    break;

                    case "xPosConstantToHeight":
                        xPosConstantToHeight = bool.Parse(variableValue);
                    break;

                    case "depth":
                        depth = float.Parse(variableValue);
                    break;

                
                    default:
                    
                    break;
                }
            }
        }
        sr.Close();
    }

    protected void SaveData()
    {
        string path = GetFilePath();

        // File.Create truncates any existing file, so each save replaces the whole content.
        FileStream file = File.Create(path);
        StreamWriter sw = new StreamWriter(file);
        sw.Write(GetDataAsString());
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// Creates the target folder under Application.dataPath if needed. It then walks from this
    /// object up to the root, collecting names. The list is joined root-first with '_', so Root,
    /// Menu, Button becomes Root_Menu_Button.txt. Objects with identical name chains share one
    /// file.
    /// </summary>
    private string GetFilePath()
    {
        string datapath = Application.dataPath + "/Transforms/GUI";
        if (!Directory.Exists(datapath))
        {
            Directory.CreateDirectory(datapath);
        }

        List<string> objectHierarchie = new List<string>();

        GameObject actualGameObject = gameObject;

        while (actualGameObject != null)
        {
            objectHierarchie.Add(actualGameObject.name);
            if (actualGameObject.transform.parent != null)
            {
                actualGameObject = actualGameObject.transform.parent.gameObject;
            }
            else
            {
                actualGameObject = null;
            }
        }

        string dataString = string.Empty;
        for (int i = objectHierarchie.Count - 1; i >= 0; i--)
        {
            dataString += objectHierarchie[i];
            if (i > 0)
            {
                dataString += "_";
            }
        }

        return datapath + "/" + dataString + ".txt";
    }


}
