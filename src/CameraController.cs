/*
 * Drives the Cinemachine virtual camera that follows the player. Every frame it shifts the
 * transposer's horizontal follow offset toward the side the current form faces. Player.SetState
 * calls SetCameraFollow so the camera tracks whichever form object is active. Setting startBlack
 * starts a one-time fade of a black sprite to opaque.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;
    
    public CinemachineConfiner confiner;
    public CinemachineConfiner2D cinemachine;
    public PolygonCollider2D NormalLimit;
    public CinemachineVirtualCamera cinemachineVirtualCamera;
    public CinemachineTransposer cinemachineTransposer;
    public GameObject ChangeScencBlack;
    public float cameraSpeed;

    public bool startBlack;
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    private void Awake()
    {
        instance = this;
        confiner = GetComponent<CinemachineConfiner>();
        cinemachine = GetComponent<CinemachineConfiner2D>();
        cinemachineVirtualCamera = GetComponent<CinemachineVirtualCamera>();
        // This is null unless the virtual camera's body is a Transposer, and SetCamera needs it
        // every frame.
        cinemachineTransposer = cinemachineVirtualCamera.GetCinemachineComponent<CinemachineTransposer>();
        // Confines the camera to the NormalLimit polygon from the start.
        cinemachine.m_BoundingShape2D = NormalLimit;
    }
    
    // Update is called once per frame
    void Update()
    {
        SetCamera();
        if (startBlack)
        {
            // The flag is cleared before the coroutine starts, so each time startBlack is set
            // yields exactly one fade.
            startBlack = false;
            StartCoroutine("SceneGoBlack");
        }
    }
    
    /// <summary>
    /// Alpha rises by 0.02 per step, so about 50 steps. Each waits at least 0.01 s and one frame,
    /// which is roughly 0.8 s at 60 fps. The black object stays shown afterwards.
    /// </summary>
    IEnumerator SceneGoBlack()
    {
        ChangeScencBlack.active = true;
        float alpha = 0;
        while (alpha < 1)
        {
            alpha += 0.02f;
            yield return new WaitForSeconds(0.01f);
            ChangeScencBlack.GetComponent<SpriteRenderer>().color = new Color(ChangeScencBlack.GetComponent<SpriteRenderer>().color.r, ChangeScencBlack.GetComponent<SpriteRenderer>().color.g, ChangeScencBlack.GetComponent<SpriteRenderer>().color.b, alpha);
        }
    }
    
    /// <summary>
    /// Facing comes from the form's localScale.x, which Player keeps at ±1. The bound is checked
    /// before the step, so the offset can pass ±1.5 by one step. For example, with cameraSpeed 2
    /// and deltaTime 0.02, 1.49 moves to 1.53 and then stops.
    /// </summary>
    public void SetCamera()
    {
        GameObject who = Player.instance.GetNowStateGameObject();
        if (who.transform.localScale.x <= -1)
        {
            if (cinemachineTransposer.m_FollowOffset.x >= -1.5f)
            {
                cinemachineTransposer.m_FollowOffset = new Vector3(cinemachineTransposer.m_FollowOffset.x - cameraSpeed * Time.deltaTime, cinemachineTransposer.m_FollowOffset.y, cinemachineTransposer.m_FollowOffset.z);
            }
        }
        else if (who.transform.localScale.x >= 1)
        {
            if (cinemachineTransposer.m_FollowOffset.x <= 1.5f)
            {
                cinemachineTransposer.m_FollowOffset = new Vector3(cinemachineTransposer.m_FollowOffset.x + cameraSpeed * Time.deltaTime, cinemachineTransposer.m_FollowOffset.y, cinemachineTransposer.m_FollowOffset.z);
            }
        }
    }

    public void SetCameraFollow()
    {
        // The previous form object has just been deactivated, so Follow must move to the new one.
        cinemachineVirtualCamera.Follow = Player.instance.currentStateObject.transform;
    }
}
