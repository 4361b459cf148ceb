/*
 * Each physics step, the camera moves toward a target transform. While input reports a hold, the
 * aim point shifts half a unit toward the held direction. Unless a cut-scene pan is running, the
 * position is kept inside a rectangle where boundary x limits world x and boundary y limits world
 * z. Zoom and shake run as coroutines: zoom changes both cameras' orthographic sizes together, and
 * shake jitters the main camera's local position and then restores it. UnfocusCameraToPlayer turns
 * off following and clamping for a one-second pan to the clamped target, then turns both back on.
 */
using System.Collections;
using UnityEngine;

namespace Zentabex
{
    public class CameraController : MonoBehaviour
    {
        protected PlayManager pm;

        public Camera mainCamera;
        public Camera fxCamera;
        public Transform target;
        public float smoothing = 5f;
        public Vector2 minBoundary;
        public Vector2 maxBoundary;

        public float basicCameraSize;
        bool isCameraZooming;

        Transform camTransform;

        public bool clamp;
        public bool isCutScene;

        public Coroutine zoomCoroutine;

        void Awake()
        {
            // This looks up the object tagged "PlayManager" once. FixedUpdate later reads its
            // input state through pm.im, and SetCameraPosition(MapNode) reads its map through
            // pm.mm, so that object must exist when this component wakes.
            pm = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
            camTransform = mainCamera.transform;
            // Both cameras start at the same size, and ZoomCo keeps them equal after every zoom
            // step.
            mainCamera.orthographicSize = basicCameraSize;
            fxCamera.orthographicSize = basicCameraSize;
            clamp = true;
        }

        void FixedUpdate()
        {
            // Following pauses while there is no target or while isCutScene is set, so
            // UnfocusCameraToPlayerCo can drive the position without being overwritten each step.
            if (target != null && !isCutScene)
            {
                // position = target position
                var targetPosition = target.position;

                // if hold position, position have offset to direction
                if (pm.im.isHolding)
                {
                    // setting holding image rotation
                    if (pm.im.direction == Direction.Up) targetPosition += new Vector3(0f, 0f, 0.5f);
                    else if (pm.im.direction == Direction.Right) targetPosition += new Vector3(0.5f, 0f, 0f);
                    else if (pm.im.direction == Direction.Down) targetPosition += new Vector3(0f, 0f, -0.5f);
                    else if (pm.im.direction == Direction.Left) targetPosition += new Vector3(-0.5f, 0f, 0f);
                }

                // camera position moved by clamp with smooth
                var newPosition = Vector3.Lerp(transform.position, targetPosition, smoothing * Time.fixedDeltaTime);
                // The lerp above covers smoothing * fixedDeltaTime of the remaining distance per
                // step; for example, 5 * 0.02 = 0.1, a tenth. Height is always forced to 0, and
                // world z is clamped against the y components of the boundaries.
                if (clamp)
                {
                    transform.position = new Vector3(
                        Mathf.Clamp(newPosition.x, minBoundary.x, maxBoundary.x),
                        0,
                        Mathf.Clamp(newPosition.z, minBoundary.y, maxBoundary.y)
                    );
                }
                else
                {
                    transform.position = new Vector3(newPosition.x, 0, newPosition.z);
                }
            }
        }

        // set camera follow target
        public void SetTarget(Transform _target)
        {
            target = _target;
        }

        public void SetCameraBounds(Map map)
        {
            // The limits are inset from the map edges. For a 20 x 40 map, x runs from 1 to 18 and
            // z from 14 to 27.
            minBoundary = new Vector2(1, 14);
            maxBoundary = new Vector2(map.width - 2, map.height - 13);
        }

        public void SetCameraBounds(int minBlockX, int maxBlockX, int minBlockY, int maxBlockY)
        {
            // The block y limits become the world z limits used by the clamp in FixedUpdate.
            minBoundary = new Vector2(minBlockX, minBlockY);
            maxBoundary = new Vector2(maxBlockX, maxBlockY);
        }

        // set camera directly
        public void SetCameraPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void SetCameraPosition(MapNode grid)
        {
            // This converts a grid node to a world position through pm.mm and jumps there at once,
            // with no smoothing.
            SetCameraPosition(pm.mm.GetPositionFromMapNode(grid));
        }

        // zoom camera in / out to endCameraSize
        public void Zoom(float endCameraSize, float duration)
        {
            // Any running zoom is stopped first so that two coroutines never write
            // orthographicSize at the same time. The new zoom then starts from whatever size the
            // old one had reached.
            if (isCameraZooming)
            {
                StopCoroutine(zoomCoroutine);
            }
            zoomCoroutine = StartCoroutine(ZoomCo(endCameraSize, duration));
        }

        IEnumerator ZoomCo(float endCameraSize, float duration)
        {
            var startCameraSize = mainCamera.orthographicSize;
            isCameraZooming = true;
            var lerpCount = 0f;
            while (lerpCount < 1f)
            {
                // Progress grows by deltaTime / duration each frame, so with duration 0.1 at 60
                // fps it finishes in about six frames. Mathf.Lerp clamps progress above 1, so the
                // last frame lands exactly on endCameraSize.
                lerpCount += Time.deltaTime * (1f / duration);

                mainCamera.orthographicSize = Mathf.Lerp(startCameraSize, endCameraSize, lerpCount);
                fxCamera.orthographicSize = mainCamera.orthographicSize;
                yield return null;
            }
            isCameraZooming = false;
        }

        public void Shake(float shakeAmount, float duration)
        {
            StartCoroutine(ShakeCo(shakeAmount, duration));
        }

        IEnumerator ShakeCo(float shakeAmount, float duration)
        {
            // The local position from before the shake is cached and put back once progress
            // reaches 1, which removes the jitter.
            var cachedPosition = camTransform.localPosition;
            var lerpCount = 0f;
            while (lerpCount < 1f)
            {
                lerpCount += Time.deltaTime * (1f / duration);

                // Random.insideUnitSphere gives an offset on all three axes, up to shakeAmount in
                // length.
                camTransform.localPosition = cachedPosition + (Random.insideUnitSphere * shakeAmount);
                yield return null;
            }

            camTransform.localPosition = cachedPosition;
        }


        public void ContinueGame()
        {
            UnfocusCameraToPlayer();
        }

        public void GameOver()
        {
            // At game over, the zoom returns to the basic size over one second.
            Zoom(basicCameraSize, 1f);
        }

        public void UnfocusCameraToPlayer()
        {
            StartCoroutine(UnfocusCameraToPlayerCo());
        }

        IEnumerator UnfocusCameraToPlayerCo()
        {
            // Clamping and following are both switched off for the pan and switched back on only
            // after it ends. This requires target to be set.
            clamp = false;
            isCutScene = true;

            var duration = 1f;
            var startPosition = transform.position;
            // The end point is clamped to the bounds by hand, so the pan stops where FixedUpdate
            // will hold the camera once following resumes.
            var endPosition = new Vector3(
                Mathf.Clamp(target.position.x, minBoundary.x, maxBoundary.x),
                0,
                Mathf.Clamp(target.position.z, minBoundary.y, maxBoundary.y)
            );
            var lerpCount = 0f;

            while (lerpCount < 1f)
            {
                lerpCount += Time.deltaTime * (1f / duration);

                // Vector3.Lerp clamps progress to 1, so the final frame sits exactly on
                // endPosition.
                transform.position = Vector3.Lerp(startPosition, endPosition, lerpCount);
                yield return null;
            }
            isCutScene = false;
            clamp = true;
        }

        public void HoldZoomIn()
        {
            // Holding lowers the orthographic size by 1, which shows a smaller area, over 0.1
            // seconds. ReleaseZoomOut restores the basic size over the same time.
            Zoom(basicCameraSize - 1f, 0.1f);
        }

        public void ReleaseZoomOut()
        {
            Zoom(basicCameraSize, 0.1f);
        }
    }
}
