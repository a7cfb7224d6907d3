using UnityEngine;

public class RandomName : MonoBehaviour
{
    public TextAsset textFile;

    string[] names;

    /// <summary>
    /// Picks one line of the names file as this object's name.
    /// </summary>
    void Awake()
    {
        Debug.Log("1111111222222222");

        if (textFile == null)
        {
            Debug.Log("kkkknullllllll");
            textFile = Resources.Load("Names") as TextAsset;
        }

        if (textFile != null)
        {
            // Splitting on newline leaves a trailing carriage return on Windows-style files and
            // can yield an empty last entry.
            names = textFile.text.Split('\n');
            Debug.Log("names" + names.Length);
            gameObject.name = names[Random.Range(0, names.Length)];
            Debug.Log("gameObject.name" + gameObject.name);
        }
    }
}
