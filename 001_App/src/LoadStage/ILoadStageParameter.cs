/*
 * Stage-load step: Register takes a parameter; Entry and Exit run asynchronously, each cancellable
 * by token.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace LoadStage
{
    public interface ILoadStageParameter
    {
        void Register(LoadStageParameter param);
        UniTask Entry(CancellationToken token);
        UniTask Exit(CancellationToken token);
    }
}
