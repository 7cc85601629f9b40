/*
 * Internal skill lifecycle: OnEntry, a bool-returning OnUpdate given player parameters, then
 * OnExit.
 */
namespace App
{
    /// <summary>
    /// IPlayerActionやAIの生成された技を統一的に扱うためのAPI
    /// </summary>
    interface ISkillExecuter
    {
        void OnEntry();
        bool OnUpdate(float deltaTime, ParameterCollectionPlayer pcp);
        void OnExit();
    }
}
