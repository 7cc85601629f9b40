/*
 * Lets a user inspect characters through a camera rig made of nested transforms that are found by
 * name under cameraBase. Start caches the character count and the four rig transforms. Update only
 * turns the Y rig automatically, and stops once the total turn reaches 720 degrees. The other
 * methods each read mouse axes or the current character and move one rig part, clamped to
 * serialized limits. Camera_Offset and Character_Rot_Y need Character_Change to run first, because
 * character starts null.
 */
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool;
using UnityEngine;

public class CharacterCheck : MonoBehaviour
{
    /// <summary>
    /// Starts at -1 so that the first Character_Change increments it to 0 and shows characters[0].
    /// </summary>
    private int character_no = -1;
    [SerializeField]
    [UnityEngine.HeaderAttribute("--対象のカメラベース")]
    private Transform cameraBase = null;

    [UnityEngine.HeaderAttribute("--キャラのリスト")]
    [SerializeField]
    public Transform[] characters = null;
    /// <summary>
    /// Set in Start from characters.Length, so Character_Change wraps correctly only after Start
    /// has run.
    /// </summary>
    private int characters_element = 0;
    private Transform character = null;
    private Transform root = null;
    private Transform head = null;

    private Material mat_Skin = null;
    private Material mat_Face = null;
    private Material mat_Eyes = null;

    [SerializeField]
    [UnityEngine.HeaderAttribute("--カメラ上下回転の制限")]
    private float ROT_X_Limit = 0f;

    [SerializeField]
    [UnityEngine.HeaderAttribute("--カメラズームの制限")]
    private float MOV_Z_Limit_N = 0f;

    /// <summary>
    /// Per-second multipliers for mouse axes; the negative values invert the axis, so moving the
    /// mouse up lowers the rig or pitches the other way.
    /// </summary>
    private float MOV_Y_SPD = -1.5f;
    private float ROT_Y_SPD = 300f;
    private float ROT_X_SPD = -150f;
    private float MOV_Z_SPD = 3f;
    private float ROT_C_SPD = 150f;

    [SerializeField]
    private float MOV_Z_Limit_F = 10f;

    [HeaderAttribute("--カメラ上下移動の制限")]
    [SerializeField]
    private float MOV_Y_Limit = 2f;

    [HeaderAttribute("--スペースキーによるオート回転の速度")]
    [SerializeField]
    private float AutoTurn_SPD = 20f;

    private Transform Camera_pos_Y = null;
    private Transform Camera_pos_Z = null;
    private Transform Camera_rot_Y = null;
    private Transform Camera_rot_X = null;

    /// <summary>
    /// Degrees of automatic turn done so far, capped at 720 so the auto-turn ends after two full
    /// turns.
    /// </summary>
    private float TotalRot = 0f;

    void Start()
    {
        characters_element = characters.Length;

        // SearchChildRecursive returns null when no child has that name, and every later use of
        // these fields would then throw.
        Camera_rot_X = SearchChildRecursive(cameraBase, "Camera_rot_X");
        Camera_rot_Y = SearchChildRecursive(cameraBase, "Camera_rot_Y");
        Camera_pos_Y = SearchChildRecursive(cameraBase, "Camera_pos_Y");
        Camera_pos_Z = SearchChildRecursive(cameraBase, "Camera_pos_Z");
    }

    void Update()
    {
        // Example: AutoTurn_SPD 20 and deltaTime 0.02 give a 0.4 degree step.
        float rot = AutoTurn_SPD * Time.deltaTime;

        // Trims the last step so the total lands exactly on 720. With TotalRot 719.8 and rot 0.4,
        // rot becomes 0.2; after that, every frame's rot becomes 0.
        if (TotalRot + rot > 720f)
        {
            rot = 720f - TotalRot;
            TotalRot = 720f;
        }

        Camera_rot_Y.Rotate(0f, rot, 0f);

        // Inside the branch TotalRot is already 720, so Min pulls 720 + rot back to 720.
        TotalRot = Mathf.Min(TotalRot + rot, 720f);

    }
    void Character_Change()
    {
        // Hides every character first, so only the chosen one is active afterwards.
        foreach (Transform ch in characters)
        {
            ch.gameObject.SetActive(false);
        }

        character_no += 1;
        // Wraps around; with 3 characters, index 2 goes to 3 and is reset to 0.
        if (character_no >= characters_element)
        {
            character_no = 0;
        }

        character = characters[character_no];
        character.gameObject.SetActive(true);

        // Renderer.material gives this renderer its own material instance. This throws if the mesh
        // child or its Renderer is missing.
        mat_Skin = SearchChildRecursive(character, "Mesh_Skin").gameObject.GetComponent<Renderer>().material;
        mat_Face = SearchChildRecursive(character, "Mesh_Face").gameObject.GetComponent<Renderer>().material;
        mat_Eyes = SearchChildRecursive(character, "Mesh_Eyes").gameObject.GetComponent<Renderer>().material;
    }

    void Camera_Offset()
    {
        root = SearchChildRecursive(character, "Root");
            head = SearchChildRecursive(character, "Head");

        // Places the rig at the character's position, raised 0.6 units in Y.
        cameraBase.position = new Vector3(character.position.x, character.position.y + 0.6f, character.position.z);

        // Component-wise product of the Root and Head scales. For example, root (1,1,1) and head
        // (1.2,1.2,1.2) give a rig scale of (1.2,1.2,1.2).
        Vector3 offset = new Vector3(root.localScale.x * head.localScale.x, root.localScale.y * head.localScale.y, root.localScale.z * head.localScale.z);
        cameraBase.localScale = offset;
    }

    void Camera_Mov_Y()
    {
        float pos = Input.GetAxis("Mouse Y") * MOV_Y_SPD * Time.deltaTime;
        float my = Camera_pos_Y.transform.localPosition.y + pos;
        // Keeps the height within ±MOV_Y_Limit (2 by default); x and z are reset to 0 below.
        my = Mathf.Clamp(my, -MOV_Y_Limit, MOV_Y_Limit);

        Camera_pos_Y.localPosition = new Vector3(0f, my, 0f);
    }

    void Camera_MOV_Z()
    {
        // Horizontal and vertical mouse motion and the scroll wheel (scaled by 30) all add to
        // zoom.
        float pos = Input.GetAxis("Mouse X") + Input.GetAxis("Mouse Y") + (Input.GetAxis("Mouse ScrollWheel") * 30);
        pos = pos * MOV_Z_SPD * Time.deltaTime;
        float mz = Camera_pos_Z.transform.localPosition.z + pos;
        // MOV_Z_Limit_N is the lower bound and MOV_Z_Limit_F the upper bound of the local z.
        mz = Mathf.Clamp(mz, MOV_Z_Limit_N, MOV_Z_Limit_F);

        Camera_pos_Z.localPosition = new Vector3(0f, 0f, mz);
    }

    void Camera_Rot_X()
    {
        float rotX = Input.GetAxis("Mouse Y") * ROT_X_SPD * Time.deltaTime;
        // localEulerAngles.x is reported in [0,360). Values of 180 or more are shifted negative,
        // so 350 becomes -10 and the symmetric clamp works.
        float rx = 180f <= Camera_rot_X.localEulerAngles.x ? Camera_rot_X.localEulerAngles.x - 360f : Camera_rot_X.localEulerAngles.x;
        rx += rotX;
        // With the default ROT_X_Limit of 0, pitch stays at 0 unless the limit is set in the
        // inspector.
        rx = Mathf.Clamp(rx, -ROT_X_Limit, ROT_X_Limit);

        Camera_rot_X.localEulerAngles = new Vector3(rx, 0f, 0f);
    }

    void Camera_Rot_Y()
    {
        float rot = Input.GetAxis("Mouse X") * ROT_Y_SPD * Time.deltaTime;

        // Yaw is not clamped and accumulates freely.
        Camera_rot_Y.Rotate(0f, rot, 0f);
    }

    void Character_Rot_Y()
    {
        float rot = Input.GetAxis("Mouse X") * ROT_C_SPD * Time.deltaTime;

        // Turns the character itself rather than the camera rig.
        character.Rotate(0f, rot, 0f);
    }

    /// <summary>
    /// Depth-first search that returns the first match in pre-order. trsRoot itself is not
    /// compared, and the result is null when nothing matches.
    /// </summary>
    private Transform SearchChildRecursive(Transform trsRoot, string name)
    {
        foreach (Transform child in trsRoot)
        {
            if (child.gameObject.name == name)
            {
                return child;
            }

            Transform trs = SearchChildRecursive(child, name);
            if (trs != null)
            {
                return trs;
            }
        }

        return null;
    }

}
