/*
 * Keeps one 64-bit running total per DataTableCumulativeType.ID value and reads and updates them
 * with Interlocked operations. The constructor builds an enum-to-slot map from the enum's declared
 * order, plus an AtomicLong array of the same length. Every accessor resolves a type to its slot
 * through ToIndex and returns a ref to the array element, so updates land on the stored counter
 * and not on a copy. Unity's serialization callbacks convert the array to and from an array of
 * (type, value) pairs, with each type stored as its int value.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace App
{
	[Serializable]
	public class CumulativeInformation : ISerializationCallbackReceiver
	{
		/// <summary>
		/// Wraps one long so every read and write goes through Interlocked. It is used in place
		/// through ref returns from CumulativeInformation, because the struct is copied whenever it
		/// is passed by value.
		/// </summary>
		public struct AtomicLong
		{
			long							val;

			/// <summary>
			/// The operators receive l by value, apply the interlocked change to that copy and
			/// return it. The stored counter changes only when the result is assigned back, as C#
			/// does for +=, -=, ++ and -- on the ref properties below.
			/// </summary>
			public static AtomicLong operator +(AtomicLong l, long r){
				l.Add(r);
				return l;
			}
			public static AtomicLong operator -(AtomicLong l, long r){
				l.Sub(r);
				return l;
			}

			public static AtomicLong operator ++(AtomicLong l){
				l.Inc();
				return l;
			}

			public static AtomicLong operator --(AtomicLong l){
				l.Dec();
				return l;
			}

			public static implicit operator long (AtomicLong l)
			{
				return l.Read();
			}
			/// <summary>
			/// Narrows with a plain (int) cast, so totals outside int range do not keep their
			/// value.
			/// </summary>
			public static implicit operator int (AtomicLong l)
			{
				return (int)l.Read();
			}

			public static implicit operator AtomicLong(long v)
			{
				return new AtomicLong(v);
			}

			public AtomicLong(long v = 0)
			{
				val = v;
			}

			public AtomicLong(AtomicLong src){ val = src.Read(); }
			
			/// <summary>
			/// Returns the value held before the exchange, not v.
			/// </summary>
			public long Set(long v)
			{
				return Interlocked.Exchange(ref val, v);
			}

			/// <summary>
			/// Add, Sub, Inc and Dec return the value after the change. Sub adds the negation, e.g.
			/// Sub(3) on 10 yields 7.
			/// </summary>
			public long Add(long v)
			{
				return Interlocked.Add(ref val, v);
			}

			public long Sub(long v)
			{
				return Interlocked.Add(ref val, -v);
			}

			public long Inc()
			{
				return Interlocked.Increment(ref val);
			}

			public long Dec()
			{
				return Interlocked.Decrement(ref val);
			}

			public long Read()
			{
				return Interlocked.Read(ref val);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		[Serializable]
		struct SerializeData
		{
			/// <summary>
			/// t holds the DataTableCumulativeType.ID as an int, and v holds the counter value at
			/// the time of saving.
			/// </summary>
			[SerializeField] public int			t;
			[SerializeField] public long		v;
		}

		/// <summary>
		/// Only OnBeforeSerialize writes this and only OnAfterDeserialize reads it; the live values
		/// are in m_dataArray.
		/// </summary>
		[SerializeField]
		SerializeData[]										m_cumulativeDatas;

		/// <summary>
		/// Slot i holds the counter for the ID that m_typeIndexList maps to i.
		/// </summary>
		AtomicLong[]										m_dataArray;
		Dictionary<DataTableCumulativeType.ID, int>			m_typeIndexList;

		public CumulativeInformation()
		{
			// Slots follow the enum's declared order, e.g. the third value returned gets index 2;
			// nothing is read from the data table here.
			var ids = (DataTableCumulativeType.ID[])Enum.GetValues(typeof(DataTableCumulativeType.ID));
			m_dataArray = new AtomicLong[ids.Length];
			m_typeIndexList = new Dictionary<DataTableCumulativeType.ID, int>(ids.Length);
			for (var i = 0; i < ids.Length; i++)
			{
				m_typeIndexList.Add(ids[i], i);
			}
		}

		/// <summary>
		/// Depends on m_dataArray already being built by the constructor. Saved types find their
		/// slot by ID, so their stored order does not matter. A type missing from the data keeps
		/// its current value, and a repeated type ends with its last entry. An int that maps to no
		/// enum key makes the dictionary lookup in ToIndex throw KeyNotFoundException.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (m_cumulativeDatas != null)
			{
				foreach (SerializeData data in m_cumulativeDatas)
				{
					var index = ToIndex((DataTableCumulativeType.ID)data.t);
					m_dataArray[index].Set(data.v);
				}
			}
		}

		public void OnBeforeSerialize()
		{
			// Sized to the slot count and filled at each type's own slot, so the saved array lists
			// every type in enum order, zero counters included.
			m_cumulativeDatas = new SerializeData[m_dataArray.Length];
			foreach(var item in m_typeIndexList)
			{
				var index = item.Value;
				m_cumulativeDatas[index].t = (int)item.Key;
				// Goes through the implicit long conversion, which reads with Interlocked.Read.
				m_cumulativeDatas[index].v = m_dataArray[index];
			}
		}

		int ToIndex(DataTableCumulativeType.ID type)
		{
			return m_typeIndexList[type];
		}

		/// <summary>
		/// Returns a ref to the array element, so AtomicLong methods called on it change the stored
		/// counter. An ID missing from the map throws from ToIndex.
		/// </summary>
		public ref AtomicLong Reference(DataTableCumulativeType.ID type)
		{
			return ref m_dataArray[ToIndex(type)];
		}

		public long Set(DataTableCumulativeType.ID type, long value)
		{
			return Reference(type).Set(value);
		}

		public long Add(DataTableCumulativeType.ID type, long value)
		{
			return Reference(type).Add(value);
		}

		public long Sub(DataTableCumulativeType.ID type, long value)
		{
			return Reference(type).Sub(value);
		}

		public long Read(DataTableCumulativeType.ID type)
		{
			return Reference(type).Read();
		}

		/// <summary>
		/// Each property is a ref shortcut to one fixed ID's slot, usable in place with the
		/// operators or methods.
		/// </summary>
		public ref AtomicLong MovingDistance				{ get { return ref Reference(DataTableCumulativeType.ID.MovingDistance); } }
		public ref AtomicLong NumberOfJumps					{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfJumps); } }
		public ref AtomicLong NumberOfDowns					{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDowns); } }
		public ref AtomicLong NumberOfDeaths				{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDeaths); } }
		public ref AtomicLong NumberOfFalls					{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfFalls); } }
		public ref AtomicLong NumberOfDefeats				{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeats); } }
		public ref AtomicLong NumberOfDefeatsCommander		{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeatsCommander); } }
		public ref AtomicLong NumberOfMissionChallenges		{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfMissionChallenges); } }
		public ref AtomicLong PlayTime						{ get { return ref Reference(DataTableCumulativeType.ID.PlayTime); } }
		public ref AtomicLong NumberOfDefeatsBossKenshin	{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeatsBossKenshin); } }
		public ref AtomicLong NumberOfDefeatsBossShingen	{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeatsBossShingen); } }
		public ref AtomicLong NumberOfDefeatsBossNobunaga	{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeatsBossNobunaga); } }
		public ref AtomicLong NumberOfDefeatsBossNobunagaFace{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeatsBossNobunagaFace); } }
		public ref AtomicLong NumberOfDefeatsBossNobunagaBody{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfDefeatsBossNobunagaBody); } }
		public ref AtomicLong AttackDamages					{ get { return ref Reference(DataTableCumulativeType.ID.AttackDamages); } }
		public ref AtomicLong NumberOfBuddyAttackA			{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfBuddyAttackA); } }
		public ref AtomicLong NumberOfBuddyAttackB			{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfBuddyAttackB); } }
		public ref AtomicLong NumberOfBuddyAttackC			{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfBuddyAttackC); } }
		public ref AtomicLong NumberOfSpecialSkillA			{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfSpecialSkillA); } }
		public ref AtomicLong NumberOfSpecialSkillB			{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfSpecialSkillB); } }
		public ref AtomicLong NumberOfSpecialSkillC			{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfSpecialSkillC); } }
		public ref AtomicLong TotalCurrency					{ get { return ref Reference(DataTableCumulativeType.ID.TotalCurrency); } }
		public ref AtomicLong NumberOfGrantBadCondStun		{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfGrantBadCondStun); } }
		public ref AtomicLong NumberOfGrantBadCondFire		{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfGrantBadCondFire); } }
		public ref AtomicLong NumberOfGrantBadCondFrozen	{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfGrantBadCondFrozen); } }
		public ref AtomicLong NumberOfGrantBadCondElectric	{ get { return ref Reference(DataTableCumulativeType.ID.NumberOfGrantBadCondElectric); } }
	}
}
