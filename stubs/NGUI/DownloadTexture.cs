// Stand-in for NGUI's DownloadTexture: keeps the address of the picture it would show; fetches nothing.
using UnityEngine;

public class DownloadTexture : MonoBehaviour
{
    public string url;
}
