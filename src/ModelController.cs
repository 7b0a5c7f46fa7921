/*
 * Turns drag gestures into model inspection, in one of two modes chosen by SetModel. Without a
 * camera, horizontal drag spins the model about its own up axis. Vertical drag tilts it within
 * limits while scaling it and shifting it so its center stays put. With a camera, dragging instead
 * orbits a new camera around a center marker parented to the model. Reset destroys the marker and
 * camera and has to run before each new SetModel, which does not remove earlier ones.
 */
using UnityEngine;

public class ModelController : MonoBehaviour
{
    private Transform model;
    private Transform modelCenter;

    private Vector3 initialCenter;
    private Vector3 initialPosition;
    private Vector3 initialScale;

    private float scale;

    private Camera camera;
    private float angleX;
    private float angleY;

    private float rotateSpeed = 10;

    private float rotateLimitUp = 45;
    private float rotateLimitDown = 5;

    private float angleToScaleRatio = 180;

    private int layer = 31;
    private float radius = 3;

    void Awake()
    {
        Reset();
    }

    //旋转模型 角度跟随手指移动而变化
    void OnDrag(Vector2 delta)
    {
        if (enabled && model != null)
        {
            // Snaps near-straight drags to one axis: a ratio above 5 zeros the minor component, so
            // (10, 1) becomes (10, 0). Dividing by a zero component gives infinity, which also
            // counts as above 5.
            if (Mathf.Abs(delta.x / delta.y) > 5) delta.y = 0;
            else if (Mathf.Abs(delta.y / delta.x) > 5) delta.x = 0;
            // camera is set only when SetModel was asked to add one.
            if (camera == null) HandleDrag(delta);
            else HandleDragUseCamera(delta);
        }   
    }

    private void HandleDrag(Vector2 delta)
    {
        float forRotate = -delta.x; //向右滑动（向左滑动）
        // The angle is scaled by frame time, so the same drag delta turns less at higher frame
        // rates.
        float forRotateAngle = forRotate * rotateSpeed * Time.deltaTime;
        model.RotateAround(modelCenter.position, model.up, forRotateAngle);

        float forScale = -delta.y; //向上滑动（向下滑动）
        // Caps one step at the whole tilt range, 50 degrees with the defaults.
        float forScaleAngle = Mathf.Clamp(forScale * rotateSpeed * Time.deltaTime, -(rotateLimitUp + rotateLimitDown), (rotateLimitUp + rotateLimitDown));

        Vector3 projectVector = Vector3.ProjectOnPlane(model.up, Vector3.right);
        // Current tilt in degrees of the model's up axis around x, negative when up leans toward
        // +z.
        float lastAngle = Vector3.Angle(projectVector, Vector3.up);
        lastAngle = model.up.z > 0 ? -lastAngle : lastAngle;
        // If this step would pass the 45 degree up or 5 degree down limit, it is recomputed from
        // the limit angle.
        if ((forScaleAngle > 0 && (lastAngle + forScaleAngle) > rotateLimitUp) || (forScaleAngle < 0 && (lastAngle + forScaleAngle) < -rotateLimitDown))
        {
            float cosX = Mathf.Cos(Vector3.Angle(model.up, Vector3.right) * Mathf.Deg2Rad);
            float cosZ = Mathf.Cos((forScaleAngle > 0 ? rotateLimitUp : rotateLimitDown) * Mathf.Deg2Rad);
            float cosY = Mathf.Sqrt(1 - cosX * cosX - cosZ * cosZ);

            Vector3 temp = new Vector3(cosX, cosZ, cosY);
            Vector3 temp2 = Vector3.ProjectOnPlane(temp, Vector3.right);
            float angle = Vector3.Angle(temp2, Vector3.up);
            angle = forScaleAngle > 0 ? angle : -angle;
            forScaleAngle = angle - lastAngle;
        }

        // Tilts about the initial center captured in SetModel, not the moving center marker.
        model.RotateAround(initialCenter, Vector3.left, forScaleAngle);
        // Tilt also drives scale: 180 degrees equal a scale change of 1, so a step of -9 degrees
        // adds 0.05. The clamp keeps scale in [-0.25, about 0.028].
        scale += -forScaleAngle / angleToScaleRatio;
        scale = Mathf.Clamp(scale, -rotateLimitUp / angleToScaleRatio, rotateLimitDown / angleToScaleRatio);
        // Positive values enlarge in full and negative ones at half strength: scale -0.25 gives
        // 0.875 of the initial size.
        Vector3 targetScale = initialScale * (1 + (scale > 0 ? scale : scale / 2));
        model.localScale = targetScale;

        Vector3 offsetCenter = initialCenter - initialPosition;
        float distacen = Vector3.Magnitude((modelCenter.position - model.position));
        Vector3 offsetUp = model.up * distacen;
        // Places the model so its center stays where it started: position equals initialCenter
        // minus up times the current center distance.
        model.position = initialPosition + offsetCenter - offsetUp;
    }

    private void HandleDragUseCamera(Vector2 delta)
    {
        // The drag is not negated here, unlike in HandleDrag.
        float forRotate = delta.x;
        float forScale = delta.y;

        float forRotateAngle = forRotate * rotateSpeed * Time.deltaTime;
        float forScaleAngle = forScale * rotateSpeed * Time.deltaTime;
        angleX += forRotateAngle;
        angleY += forScaleAngle;
        // angleY stays in [-45, 5]; angleX is unbounded and is used only through sin and cos.
        angleY = Mathf.Clamp(angleY, -rotateLimitUp, rotateLimitDown);

        // radius 3 over tan 45 gives 3, so angleY -45 puts the camera 3 units below the center's
        // height and angleY 5 about 0.33 above.
        float totalY = radius / Mathf.Tan(rotateLimitUp * Mathf.Deg2Rad);
        float cameraY = modelCenter.localPosition.y + totalY * (angleY / rotateLimitUp);

        float angleRatio = angleY / angleToScaleRatio;
        // The orbit radius varies with angleY: at -45 it is 3 × 1.25 = 3.75, and at 5 it is about
        // 2.92.
        float cameraX = radius * Mathf.Sin(angleX * Mathf.Deg2Rad) * (1 - angleRatio);
        float cameraZ = radius * Mathf.Cos(angleX * Mathf.Deg2Rad) * (1 - angleRatio);

        // Set in local space because the camera is the model's child, so it moves with the model.
        camera.transform.localPosition = new Vector3(cameraX, cameraY, cameraZ);
        camera.transform.LookAt(modelCenter);
    }

    public void SetModel(Transform model, bool addCamera = false)
    {
        this.model = model;
        if (model != null)
        {
            // Placed at the collider's bounds center when there is one, otherwise at the model's
            // position.
            modelCenter = new GameObject().transform;
            modelCenter.name = "ModelCenter";
            var collider = model.GetComponent<Collider>();
            if (collider != null) modelCenter.position = collider.bounds.center;
            else modelCenter.position = model.transform.position;

            // Parented after placing, so it keeps that world position and then follows the model.
            modelCenter.parent = model;
            if (addCamera)
            {
                camera = new GameObject().AddComponent<Camera>();
                camera.name = "ModelCamera";
                camera.transform.parent = model;
                camera.transform.position = modelCenter.position;
                // Sets z to radius and keeps the center's local x and y, where camera mode's
                // angles of 0 also place it.
                camera.transform.localPosition = new Vector3(camera.transform.localPosition.x, camera.transform.localPosition.y, radius);
                // Draws over what earlier cameras rendered without clearing first.
                camera.clearFlags = CameraClearFlags.Nothing;
                // The camera sees only layer 31, which the model and camera are both moved to
                // below.
                camera.cullingMask = 1 << layer;
                camera.depth = JALVERIO.GetTransCamera(model).depth;
                JALVERIO.SetLayer(layer, model);
                JALVERIO.SetLayer(layer, camera.transform);
                camera.transform.LookAt(modelCenter);
            }   
            else
            {
                // Drag mode without a camera relies on these baselines; camera mode leaves them at
                // their Reset values.
                initialCenter = modelCenter.position;
                initialPosition = model.position;
                initialScale = model.localScale;
            }
        }
    }

    public void Reset()
    {
        // Also runs from Awake, when both are still null.
        if (modelCenter != null) Destroy(modelCenter.gameObject);
        if (camera != null) Destroy(camera.gameObject);
        model = null;
        initialPosition = Vector3.zero;
        initialScale = Vector3.one;
        initialCenter = Vector3.zero;
        modelCenter = null;
        scale = 0;
        angleX = 0;
        angleY = 0;
        camera = null;
    }
}
