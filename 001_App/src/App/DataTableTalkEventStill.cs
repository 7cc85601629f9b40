/*
 * Builds the TalkEventStill lookup table, where each row yields an ID key and a DataPack made of
 * an integer, a raw string and a hashed text cell. SetDataFromTableDataPack walks the rows once,
 * writing each key and its pack at the same index of m_keys and m_datas, and checks every key
 * against a set of hashes already seen. Unlike some sibling tables, it rethrows any failure after
 * logging it, so a bad row stops the caller. EnumCompare lets dictionaries compare and hash IDs by
 * their raw number, and the ID enum lists the named keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///TalkEventStillテーブル
    ///</summary>
    public class DataTableTalkEventStill : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEventStill, DataTableTalkEventStill.DataPack, DataTableTalkEventStill.ID, DataTableTalkEventStill.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            // Holds the unsigned hash of every key seen so far in this call, and is the only state
            // used to detect duplicates.
            HashSet<uint> checkOverlap = new HashSet<uint>();
            // Allocated outside the try block, so a null rows argument throws here, before any
            // logging.
            m_keys = new DataTableTalkEventStill.ID[rows.Count];
            m_datas = new DataTableTalkEventStill.DataPack[rows.Count];
            // Write position shared by both arrays; it advances once per row, so it equals the
            // number of rows fully stored.
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                // Rows are read strictly in order; a row shorter than four cells throws
                // ArgumentOutOfRangeException at its first missing index.
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    // Hashes the first cell's text. Two different texts with the same hash are
                    // treated as the same key by the check below.
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    // The uint hash is cast to the int-based ID in the default unchecked context,
                    // so 3000000000 becomes -1294967296.
                    m_keys[idx] = (App.DataTableTalkEventStill.ID)crc;
                    // HashSet.Add returns false for a hash already present, and that false, along
                    // with the hash and the cell text, goes to the duplicate check. The key slot
                    // is already written at this point.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    // Cell 1 is parsed as an integer, cell 2 is stored as it stands (null or empty
                    // included), and cell 3 is hashed rather than parsed, so it holds text instead
                    // of a number.
                    var data = new App.DataTableTalkEventStill.DataPack(
                    Convert.ToInt32(row[1]),
                    row[2],
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[3])
                    );
                    // The pack is only stored after every cell parsed, so a failing row leaves its
                    // pack slot at the default value.
                    m_datas[idx] = data;
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // Logged first so the editor console shows the failure, then rethrown with
                // "throw;" to keep the original stack trace for the caller.
                Debug.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Serializable lets Unity store the public fields. Sequential layout with Pack = 4 keeps
        /// the fields in declared order with at most 4-byte alignment.
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Comes from cell 1 through Convert.ToInt32.
            /// </summary>
            public int index;
            /// <summary>
            /// Copied from cell 2 without any parsing or checking.
            /// </summary>
            public string assetAddress;
            /// <summary>
            /// Holds the int-cast hash of cell 3's text, not a number parsed from it.
            /// </summary>
            public int nameTextID;

            /// <summary>
            /// Argument order must match the cell order used in SetDataFromTableDataPack; swapping
            /// two int parameters would silently swap their columns.
            /// </summary>
            public DataPack(int _index, string _assetAddress, int _nameTextID)
            {
                index = _index;
                assetAddress = _assetAddress;
                nameTextID = _nameTextID;
            }
        }

        /// <summary>
        /// Equality comparer for ID that tests the values with == and uses the value itself as the
        /// hash, so no string or reflection work is involved.
        /// </summary>
        public class EnumCompare : IEqualityComparer<DataTableTalkEventStill.ID>
        {
            public bool Equals(DataTableTalkEventStill.ID x, DataTableTalkEventStill.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableTalkEventStill.ID obj)
            {
                // The underlying int is returned unchanged, so distinct IDs never share a hash
                // code.
                return (int)obj;
            }
        }

        /// <summary>
        /// A row's key matches one of these members only when the hash of its first cell equals the
        /// member's value; any other hash still gets stored as an unnamed ID.
        /// </summary>
        public enum ID : int
        {
            /// <summary>
            /// The NONE value is the same in every table in this set.
            /// </summary>
            NONE = 1225125243,
            Still_000 = -158575081,
            Still_001 = -2121570687,
            Still_002 = 411187003,
            Still_003 = 1870989229,
            Still_004 = -236875250,
            Still_005 = -2031705448,
            Still_006 = 535819042,
            Still_100 = -145867744,
            Still_200 = -183991687,
            Still_201 = -2112900369,
            Still_202 = 453436245,
            Still_203 = 1812059075,
            Still_204 = -228243872,
            Still_205 = -2057144586,
            Still_206 = 476784460,
            Still_207 = 1802246106,
            Still_208 = -70055349,
            Still_209 = -1932248355,
            Still_210 = -334253256,
            Still_211 = -1693154386,
            Still_212 = 35508756,
            Still_213 = 1964696194,
            Still_214 = -344033503,
            Still_215 = -1669773385,
            Still_216 = 91231757,
            Still_217 = 1920411291,
            Still_218 = -490194166,
            Still_219 = -1781593188,
            Still_220 = -952180485,
            Still_221 = -1338388371,
            Still_222 = 691044823,
            Still_223 = 1580708161,
            Still_224 = -1068292894,
            Still_225 = -1219226508,
            Still_226 = 777864654,
            Still_227 = 1499100504,
            Still_228 = -907712311,
            Still_229 = -1092462497,
            Still_230 = -567946822,
            Still_231 = -1457331924,
            Still_232 = 808169622,
            Still_233 = 1194098688,
            Still_234 = -649587293,
            Still_235 = -1370544843,
            Still_236 = 927364239,
            Still_237 = 1078019097,
            Still_238 = -788637304,
            Still_239 = -1476826850,
            Still_240 = -1855699075,
            Still_241 = -429688853,
            Still_242 = 2137663057,
            Still_243 = 141366983,
            Still_244 = -1777761436,
            Still_245 = -519130126,
            Still_246 = 2013782600,
            Still_247 = 251712222,
            Still_248 = -1614819505,
            Still_249 = -390529063,
            Still_250 = -2004912580,
            Still_251 = -8894806,
            Still_252 = 1718687504,
            Still_253 = 292956038,
            Still_254 = -1894600155,
            Still_255 = -132808013,
            Still_256 = 1629278985,
            Still_257 = 370926495,
            Still_258 = -2036007410,
            Still_259 = -240922984,
            Still_260 = -1554897409,
            Still_261 = -732621463,
            Still_262 = 1297892563,
            Still_263 = 979072069,
            Still_264 = -1539317274,
            Still_265 = -751251088,
            Still_266 = 1244758218,
            Still_267 = 1026994268,
            Still_268 = -1383486003,
            Still_269 = -628187813,
            Still_270 = -1169615682,
            Still_271 = -850516952,
            Still_272 = 1413969298,
            Still_273 = 591414532,
            Still_274 = -1121660761,
            Still_275 = -903618511,
            Still_276 = 1395306891,
            Still_277 = 606961949,
            Still_278 = -1265460084,
            Still_279 = -1013601254,
            Still_280 = 1037109361,
            Still_281 = 1255553255,
            Still_282 = -740333219,
            Still_283 = -1529325109,
            Still_284 = 985451624,
            Still_285 = 1304165630,
            Still_286 = -726487740,
            Still_287 = -1548378670,
            Still_288 = 856326211,
            Still_289 = 1141747925,
            Still_290 = 617232688,
            Still_291 = 1405946278,
            Still_292 = -893102052,
            Still_293 = -1111267190,
            Still_294 = 598211881,
            Still_295 = 1419824575,
            Still_296 = -844522491,
            Still_297 = -1162957677,
            Still_298 = 705802498,
            Still_299 = 1561756052,
            Still_300 = -188028850,
            Still_301 = -2083661608,
            Still_302 = 449087842,
            Still_303 = 1841543668,
            Still_304 = -207147945,
            Still_305 = -2069881663,
            Still_306 = 497634683,
            Still_307 = 1789820397,
            Still_308 = -99524484,
            Still_309 = -1927917334,
            Still_310 = -305014513,
            Still_311 = -1697191527,
            Still_312 = 64993315,
            Still_313 = 1960347829,
            Still_314 = -356770538,
            Still_315 = -1648677504,
            Still_316 = 78806074,
            Still_317 = 1941261484,
            Still_318 = -485863107,
            Still_319 = -1811062357,
            Still_320 = -956527924,
            Still_321 = -1308902822,
            Still_322 = 687008736,
            Still_323 = 1609948022,
            Still_324 = -1047441707,
            Still_325 = -1231651261,
            Still_326 = 798961657,
            Still_327 = 1486364527,
            Still_328 = -936967426,
            Still_329 = -1088408984,
            Still_330 = -538461299,
            Still_331 = -1461679333,
            Still_332 = 837409441,
            Still_333 = 1190062647,
            Still_334 = -662012012,
            Still_335 = -1349693694,
            Still_336 = 914628280,
            Still_337 = 1099116078,
            Still_338 = -784583745,
            Still_339 = -1506082007,
            Still_340 = -1868157622,
            Still_341 = -408871460,
            Still_342 = 2124958822,
            Still_343 = 162495728,
            Still_344 = -1748244141,
            Still_345 = -523445819,
            Still_346 = 2042988671,
            Still_347 = 247642345,
            Still_348 = -1635932808,
            Still_349 = -377842194,
            Still_350 = -1984095221,
            Still_351 = -21353315,
            Still_352 = 1739816231,
            Still_353 = 280251825,
            Still_354 = -1898915822,
            Still_355 = -103290748,
            Still_356 = 1625209150,
            Still_357 = 400132520,
            Still_358 = -2023320519,
            Still_359 = -262036305,
            Still_360 = -1567600696,
            Still_361 = -711491746,
            Still_362 = 1285435108,
            Still_363 = 999890546,
            Still_364 = -1510110255,
            Still_365 = -755319993,
            Still_366 = 1274276605,
            Still_367 = 1022679659,
            Still_368 = -1404319750,
            Still_369 = -615712916,
            Still_370 = -1148486007,
            Still_371 = -863220193,
            Still_372 = 1434787749,
            Still_373 = 578957107,
            Still_374 = -1125729648,
            Still_375 = -874411514,
            Still_376 = 1390992316,
            Still_377 = 636480298,
            Still_378 = -1252985157,
            Still_379 = -1034435027,
            Still_380 = 1007903302,
            Still_381 = 1259623120,
            Still_382 = -769850518,
            Still_383 = -1525009412,
            Still_384 = 998155871,
            Still_385 = 1283036873,
            Still_386 = -714029197,
            Still_387 = -1569196059,
            Still_388 = 852028020,
            Still_389 = 1171249890,
            Still_390 = 621302535,
            Still_391 = 1376740241,
            Still_392 = -888786389,
            Still_393 = -1140784451,
            Still_394 = 577083166,
            Still_395 = 1432528776,
            Still_396 = -865339854,
            Still_397 = -1150499164,
            Still_398 = 735304501,
            Still_399 = 1557457827,
            Still_400 = -242876725,
            Still_401 = -2038247843,
            Still_402 = 529244135,
            Still_403 = 1754050417,
            Still_404 = -152552750,
            Still_405 = -2115040700,
            Still_406 = 417750014,
            Still_407 = 1877044072,
            Still_408 = -10586375,
            Still_409 = -2007415185,
            Still_410 = -392245366,
            Still_411 = -1617297636,
            Still_412 = 110145190,
            Still_413 = 1905761840,
            Still_414 = -269284461,
            Still_415 = -1728824571,
            Still_416 = 33385151,
        }
    }
}
