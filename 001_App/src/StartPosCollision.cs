/*
 * Shows contact state by coloring a mesh red while nothing touches this object's collider and
 * green while something does, and keeps the contacts from the latest collision start.
 */
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Rensaren.Tool.DataTable;

[AddComponentMenu("App/Launcher/Cartridge/StartPosCollision")]
class StartPosCollision : LauncherCartridgeBase<StartPosCollision>
{
    public MeshRenderer meshRenderer;
    public override void Register()
    {
        Entry();
        meshRenderer.material.color = Color.red;
    }

    public ContactPoint[] point;
    void OnCollisionStay(Collision collision)
    {
        meshRenderer.material.color = Color.green;
    }

    private void OnCollisionEnter(Collision collision)
    {
        meshRenderer.material.color = Color.green;
        // Contacts are captured only on enter, not refreshed on stay.
        point = collision.contacts;
    }

    private void OnCollisionExit(Collision collision)
    {
        meshRenderer.material.color = Color.red;
        // Any exit clears the contacts and turns the mesh red, even if another collider still
        // touches.
        point = null;
    }
}
