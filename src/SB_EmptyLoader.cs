/*
 * Frees unused assets on wake, then loads the scene named in SB_Globals.nextSceneName.
 */
using UnityEngine;

public class SB_EmptyLoader : MonoBehaviour
{
    void Awake()
    {
        Resources.UnloadUnusedAssets();

        // Load scene here
        Application.LoadLevel(ValnoNor.SB_Globals.nextSceneName);
    }
}
