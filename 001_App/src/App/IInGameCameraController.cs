/*
 * One camera mode run by InGameCamera: Initialize binds it, InitializeTransform sets a start
 * position and look-at point, InitializeSwitch takes over from the active controller, and
 * position, at, up and a wall flag expose results.
 */
using UnityEngine;

namespace App
{
    /// <summary>
    /// カメラ実装用インターフェース
    /// </summary>
    public interface IInGameCameraController
    {
        void Initialize(InGameCamera inGameCamera);

        //ゲーム開始時のCameraTransform初期化用
        void InitializeTransform(in Vector3 _position, in Vector3 _at);

        //カメラ切り替え時の開始直後Update用
        void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge);
        void Update(float deltaTime);
        void Exit();

        //カメラワーク取得用プロパティ
        Vector3 position { get; }
        Vector3 at { get; }
        Vector3 up { get; }
        bool isWallCare { get; }
    }
}
