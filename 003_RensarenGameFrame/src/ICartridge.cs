/*
 * Cartridge contract: Entry receives the GameFrame to hook into, and readiness comes from
 * IReadyStatus.
 */
using Rensaren.Core;

namespace Rensaren.GameFrame
{
    /// <summary>
    /// カートリッジのインターフェース
    /// </summary>
    public interface ICartridge : IReadyStatus
    {
        void Entry(GameFrame gameFrame);
        void Remove();
    }
}
