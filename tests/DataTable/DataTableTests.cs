/*
 * Loads a SpeedTable asset from a JSON resource and checks its lookups. Each resource names the
 * nested SpeedTable type in assembly-qualified form, with '+' before the nested class. It gives
 * parallel m_keys and m_datas arrays, so key i pairs with record i. RuntimeInitialize has to run
 * after loading and before any lookup.
 */
using Rensaren.Tests.Core;
using Rensaren.Tool.DataTable;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.DataTable
{
    public class DataTableTests
    {
        /// <summary>
        /// Closes the generic table over Speed records, Id keys and IdComparer.
        /// </summary>
        public class SpeedTable : BaseClass<SpeedTable, Speed, Id, IdComparer> { }

        [Fact]
        public void TableBuiltFromKeysAndRecordsAnswersLookups()
        {
            StandIn.Engine.Reset();
            CoreTests.WriteResource("DataTableTests/Speeds", "{\"type\":\"Rensaren.Tests.DataTable.DataTableTests+SpeedTable, Rensaren.Tests\","
                + "\"fields\":{\"m_keys\":[\"Idle\",\"Walk\",\"Run\"],\"m_datas\":[{\"value\":0},{\"value\":1.5},{\"value\":4}]}}");
            var table = Resources.Load<SpeedTable>("DataTableTests/Speeds");
            table.RuntimeInitialize();

            Assert.Equal(1.5f, table.Data(Id.Walk).value);
            Assert.True(table.TryGetData(Id.Run, out var run));
            Assert.Equal(4f, run.value);
            // A missing key returns false and hands back default(Speed) instead of throwing.
            Assert.False(table.TryGetData(Id.None, out var miss));
            Assert.Equal(default(Speed), miss);
            Assert.True(table.ContainsKey(Id.Idle));
            Assert.False(table.ContainsKey(Id.None));
            // Indexes follow the order of m_keys: Run is third, so its index is 2.
            Assert.Equal(2, table.GetIndex(Id.Run));
            Assert.Equal(Id.Walk, table.IndexToID(1));
            Assert.Equal(3, table.Count);
        }

        [Fact]
        public void RuntimeInitializeAgainKeepsOneEntryPerKeyAndDataRefsWriteThrough()
        {
            StandIn.Engine.Reset();
            CoreTests.WriteResource("DataTableTests/Speeds2", "{\"type\":\"Rensaren.Tests.DataTable.DataTableTests+SpeedTable, Rensaren.Tests\","
                + "\"fields\":{\"m_keys\":[2],\"m_datas\":[{\"value\":1}]}}");
            var table = Resources.Load<SpeedTable>("DataTableTests/Speeds2");
            table.RuntimeInitialize();
            // A second RuntimeInitialize must not add Walk again, so the dictionary still holds
            // one entry.
            table.RuntimeInitialize();
            Assert.Single(table.dictionary());

            // Data yields a reference to the stored record, so this write is visible through
            // GetDataFromIndex.
            table.Data(Id.Walk).value = 8f;
            Assert.Equal(8f, ((Speed)table.GetDataFromIndex(0)).value);
            Assert.Equal(2, table.GetKeyFromIndex(0));
            Assert.Equal("Walk", table.GetKeyStringFromIndex(0));
        }
    }
}
