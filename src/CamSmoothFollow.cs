/*
 * Drives a third-person camera around a target and makes obstacles between them see-through.
 * Update sweeps a capsule from the camera toward the target each frame, swaps the shader of each
 * renderer it hits and resets those no longer hit. LateUpdate then puts the camera behind the
 * target on a damped yaw and height, or snaps it to the target's Front child when frontCarCamera
 * is set. target must be assigned before Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CamSmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 5.0f;
    public float targetHeightRatio = 0.5f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    public float wantedRotationAngle = 0f;
    public bool autoRotate = false;
    private float lastWantedRotation = 0f;
    private Vector3 tmp_vec = new Vector3();

    // Использовать raycast чтобы сделать прозрачным все объекты между лодкой и камерой 
    private RaycastHit[] hits;
    private RaycastHit hit;
    private Vector3 rayDirection;
    private float rayDistance;
    private float capsuleSize = 1f;
    private Renderer tmpRenderer;
    public List<Renderer> obstructedObjects = new List<Renderer>();
    public List<Renderer> lastObstructedObjects = new List<Renderer>();
    private Vector3 p1, p2;
    private int obstacleLayer;

    // Переключение камера на вид с носа лодки
    public bool frontCarCamera = false;
    public Transform boatFront;

    void Start()
    {
        // Использовать ray только с препятствиями с этих объектов.
        obstacleLayer = LayerMask.NameToLayer("otoczenie");
        // Front is looked up only once, so a target assigned later keeps the old boatFront.
        boatFront = target.Find("Front"); 
    }

    // Обработка raycast на пересечение камеры и лодки
    void Update()
    {
        // обрабатываем отображение предыдущих объектов через лодку
        lastObstructedObjects = new List<Renderer>(obstructedObjects);
        // Last frame's hits were copied just above, so they can still be compared after this
        // clear.
        obstructedObjects.Clear(); // обнуляем список новых объектов пересечения, каждый апдейт

        rayDirection = target.position - transform.position;
        // The sweep ends 2 units short of the target, and only the one named layer is tested.
        rayDistance = Vector3.Distance(target.position, transform.position) - 2;

        p1 = transform.position + transform.up * 0.5f;
        p2 = transform.position - transform.up * 0.5f;
        hits = Physics.CapsuleCastAll(p1, p2, capsuleSize, rayDirection, rayDistance, 1 << obstacleLayer);
        for (int i = 0; i < hits.Length; i++)
        {
            hit = hits[i];

            tmpRenderer = hit.collider.renderer;
            if (tmpRenderer)
            {
                obstructedObjects.Add(tmpRenderer); // добавляем новый список
                foreach (Material m in tmpRenderer.materials)
                {
                    m.shader = Shader.Find("Mobile/Particles/Additive");
                }
            }
        }

        // для объектов в предыдущем, но не в текущем списке => применяем обычный шейдер
        List<Renderer> restoreRenderers = ( from r in lastObstructedObjects where !obstructedObjects.Contains(r) select r ).ToList();
        // Renderers hit last frame but not this one go back to Diffuse, so an object stays
        // see-through only while it blocks the view.
        foreach (Renderer r in restoreRenderers)
        {
            foreach (Material m in r.materials)
            {
                m.shader = Shader.Find("Diffuse");
            }
        }
    }

	// Рендерит объект, чтобы почувствовать работу raycast
	Material mat;
	Transform shape;
	void RenderVolume(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance) {
		if(!shape) {
			shape = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			Destroy(shape.collider);
            shape.renderer.material = mat;
		}

		Vector3 v;
		// The cube bounds the swept capsule: radius 1, ends 1 apart and distance 8 give a scale of
		// 2 by 3 by 10, centred midway along the sweep.
		float diameter = 2 * radius;
		v.x = diameter;
		v.y = Vector3.Distance(p2, p1) + diameter;
		v.z = distance + diameter;
		shape.localScale = v;
		shape.position = (p1 + p2 + dir.normalized * distance) / 2.0f;
		shape.rotation = Quaternion.LookRotation(dir, p2 - p1);
		shape.renderer.enabled = true;
	}

	
	void LateUpdate() {
		if (!target) {
			return;
		}
		if (frontCarCamera) {
			transform.position = boatFront.position;
			transform.rotation = boatFront.rotation;
			return;
		}
		
		float currentRotationAngle = transform.eulerAngles.y;
		float wantedHeight      = target.position.y + height;
		
		if (autoRotate) {
			wantedRotationAngle = target.eulerAngles.y;
		} else {
            // Without auto-rotate, the yaw comes from the player's touch camera control.
            wantedRotationAngle = TouchSteering.Instance.cameraRotation;
		}
		
		float currentHeight = transform.position.y;
		
		// With rotationDamping 3 at 50 frames per second, each frame covers 6% of the remaining
		// yaw, so the camera eases round instead of snapping.
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		transform.position = target.position;
		// The camera is placed distance units behind the target along the damped yaw, then its
		// height is replaced by the damped height.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		tmp_vec.x = transform.position.x;
		tmp_vec.y = currentHeight;
		tmp_vec.z = transform.position.z;
		transform.position = tmp_vec;
		
		transform.LookAt(target);
	}
}
