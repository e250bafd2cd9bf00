/*
 * Looks up the scene's PlayerController once at start and keeps it.
 */
using UnityEngine;

public class GOManager: MonoBehaviour
{
    public PlayerController playerController;

    void Start()
    {
        playerController = FindAnyObjectByType<PlayerController>();
    }
}
