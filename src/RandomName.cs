/*
 * Gives this object the name on a random non-empty line of a text asset, loading one named Names
 * from Resources when none is assigned.
 */
using UnityEngine;

public class RandomName : MonoBehaviour
{
    public TextAsset textFile;

    string[] names;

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
            names = textFile.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            Debug.Log("names" + names.Length);
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length − 1; an asset with no non-empty lines throws here.
            gameObject.name = names[Random.Range(0, names.Length)];
            Debug.Log("gameObject.name" + gameObject.name);
        }
    }
}
