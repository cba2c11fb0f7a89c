/*
 * Opens the serialized link through Application.OpenURL when OpenLink is invoked.
 */
using UnityEngine;

public class PrivateTermsButton : MonoBehaviour
{
    [SerializeField]
    private string link;

    public void OpenLink()
    {
        Application.OpenURL(link);
    }
}
