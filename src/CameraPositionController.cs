/*
 * Eases the object's local position along local Z between a rest position and zoom offsets.
 * DefaultPosCor moves defaultPosition toward an auto-zoom target and writes it to the transform
 * only while no control zoom is active. ZoomCor moves the transform toward the control offset or
 * toward the current defaultPosition, which it re-reads every frame. Calling a setter while its
 * coroutine runs resets that coroutine's timer instead of starting a second one.
 */
using System.Collections;
using UnityEngine;

public class CameraPositionController : MonoBehaviour {
    public Transform lookTarget;
    float zoomTime;
    float defaultPosChangeTime;
    /// <summary>
    /// Duration in seconds of each easing pass; both coroutines divide their elapsed time by it.
    /// </summary>
    float zoomMaxTime = 1;
    bool controlZoomed;
    bool autoZoomed;
    bool zoomCorRunning;
    bool defaultCorRunning;
    /// <summary>
    /// Captured in Awake; the reset and the zero auto-zoom case both return here.
    /// </summary>
    Vector3 initialPositiion;
    Vector3 targetPosition;
    Vector3 defaultPosition;
    Vector3 targetDefaultPosition;
    Vector3 lookTargetPos;
    float targetPositionOffset;
    float currentOffset;
    float lastAutoZoomVal;
    Coroutine zoomCor, defaultPosCor;
    Transform myTransform;
    public bool ConrolZoomed { get { return controlZoomed; } }
    public bool AutoZoomed { get { return autoZoomed; } }
    void Awake() {
        myTransform = transform;
        initialPositiion = myTransform.localPosition;
        defaultPosition = initialPositiion;
    }
    public void StopCamPosController() {
        zoomCorRunning = false;
        defaultCorRunning = false;
        defaultPosition = initialPositiion;
        myTransform.localPosition = initialPositiion;
        StopAllCoroutines();
    }
    public void StartCamPosController() {

    }
    public void SetAutoZoom(float _autoZoomValue) {
        // lastAutoZoomVal starts at 0, so a first call with 0 is ignored, as is any repeat of the
        // last value.
        if(lastAutoZoomVal == _autoZoomValue) {
            return;
        }
        lastAutoZoomVal = _autoZoomValue;
        autoZoomed = !(_autoZoomValue == 0);
        if(autoZoomed) {
            targetDefaultPosition = new Vector3(0, 0, _autoZoomValue);
        } else {
            targetDefaultPosition = initialPositiion;
        }
        if (defaultCorRunning) {
            defaultPosChangeTime = 0;
        } else {
            defaultPosCor = StartCoroutine(DefaultPosCor());
        }
    }
    public void SetControlZoom(float _zoomValue) {
        controlZoomed = !(_zoomValue == 0);
        targetPositionOffset = _zoomValue;
        if (controlZoomed) {
            targetPosition = new Vector3(0, 0,  targetPositionOffset);
        } else {
            targetPosition = defaultPosition;
        }
        if (zoomCorRunning) {
            // Setting the timer to 0 restarts the ramp, and the running loop picks up the new
            // target on its next frame.
            zoomTime = 0;
        } else {
            zoomCor = StartCoroutine(ZoomCor());
        }
    }
    protected IEnumerator ZoomCor() {
        zoomCorRunning = true;
        zoomTime = 0;
        while (zoomTime < zoomMaxTime) {
            zoomTime += Time.deltaTime;
            targetPosition = !controlZoomed ? defaultPosition : new Vector3(0, 0, targetPositionOffset);
                // Each frame interpolates from the current position, so progress compounds; with
                // zoomMaxTime 1, t reaches 1 after one second and the position lands on the
                // target.
                myTransform.localPosition = Vector3.Slerp(myTransform.localPosition, targetPosition, zoomTime / zoomMaxTime);
            yield return null;
        }
        zoomCorRunning = false;
    }
    protected IEnumerator DefaultPosCor() {
        defaultCorRunning = true;
        defaultPosChangeTime = 0;
        while (defaultPosChangeTime < zoomMaxTime) {
            defaultPosChangeTime += Time.deltaTime;
            defaultPosition = Vector3.Slerp(defaultPosition, targetDefaultPosition, defaultPosChangeTime / zoomMaxTime);
            // Control zoom wins, but the default keeps updating so ZoomCor can return to it.
            if (!controlZoomed) {
                myTransform.localPosition = defaultPosition;
            }
            yield return null;
        }
        defaultCorRunning = false;
    }
    void OnDisable() {
        // Stopped coroutines never clear their own flags, so this lets the next setter call start
        // them afresh.
        if(zoomCor != null || defaultPosCor != null) {
            StopAllCoroutines();
            zoomCorRunning = false;
            defaultCorRunning = false;
        }
    }
    
}
