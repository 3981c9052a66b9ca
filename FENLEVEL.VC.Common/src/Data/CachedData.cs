/*
 * Caches a value produced by a getter so repeated reads skip the fetch. Each instance registers
 * with CacheMonitor on construction and unregisters in Dispose. Invalidate marks it stale and
 * drops held data. The single-value form fetches again on the next Get once it is invalidated,
 * never loaded, or past its time limit. The keyed form stores one result per parameter until
 * Invalidate clears them all.
 */
using System;
using System.Collections.Generic;

namespace FENLEVEL.VC.Common.Data
{
	public abstract class CachedData : IDisposable
	{
		public bool CacheInvalid
		{
			get
			{
				if (_invalidated) return true;
				if (!_lastRetrieved.HasValue) return true;
				// Zero means no time limit. Example: with 30 seconds, a value fetched 31 seconds
				// ago is stale and the next Get fetches it again, while at exactly 30 seconds it
				// is still fresh.
				if (Terms.SecondsBeforeStale != 0)
				{ 
					var now = DateTime.Now;
					var secondsSince = (now - _lastRetrieved.Value).TotalSeconds;
					if (secondsSince > Terms.SecondsBeforeStale) return true;
				}
				return false;
			}
		}
		public CacheTerms Terms { get; protected set; }
		
		public void Dispose()
		{
			CacheMonitor.Unregister(this);
		}

		public void Invalidate()
		{
			_invalidated = true;
			_onInvalidated();
		}

		protected bool _invalidated;
		protected DateTime? _lastRetrieved;

		protected abstract void _onInvalidated();
	}
	public class CachedData<T>: CachedData
	{
		public CachedData(Func<T> getter, bool staleOnPatientChange=false, bool staleOnEncounterChange=false, uint staleAfterSeconds=0)
		{
			Terms = new CacheTerms(staleOnPatientChange, staleOnEncounterChange, staleAfterSeconds);
			CacheMonitor.Register(this);
			_getter = getter;
		}

		public virtual T Get()
		{
			if (CacheInvalid) _renewData();
			return _data;
		}

		protected override void _onInvalidated() { _data = default(T); }
		/// <summary>
		/// The flags are reset only after the getter returns, so if it throws the cache stays
		/// invalid and the next Get tries again.
		/// </summary>
		protected virtual void _renewData() { _data = _getter(); _invalidated = false; _lastRetrieved = DateTime.Now; }
		
		protected T _data;
		protected Func<T> _getter;
	}
	public class CachedData<T, Param> : CachedData
	{
		public CachedData(Func<Param, T> getter, bool staleOnPatientChange = false, bool staleOnEncounterChange = false, uint staleAfterSeconds = 0)
		{
			_getter = getter;
			Terms = new CacheTerms(staleOnPatientChange, staleOnEncounterChange, staleAfterSeconds);
			CacheMonitor.Register(this);
		}

		public T Get(Param parameter)
		{
			T data;
			// This form never checks CacheInvalid or a time limit; a stored result, even null or
			// default, is returned until Invalidate clears the dictionary. A null parameter, which
			// the dictionary can't hold as a key, has its result kept beside it.
			if (parameter == null)
			{
				if (!_haveNullValue) { _nullValue = _getter(parameter); _haveNullValue = true; }
				return _nullValue;
			}
			if (_historicalValues.TryGetValue(parameter, out data)) return data;
			var returnValue = _getter(parameter);
			_historicalValues.Add(parameter, returnValue);
			return returnValue;
		}
		public T Get()
		{
			return Get(default(Param));
		}
		
		protected Func<Param, T> _getter;
		protected Dictionary<Param, T> _historicalValues = new Dictionary<Param, T>();
		protected T _nullValue;
		protected bool _haveNullValue;
		protected override void _onInvalidated() { _historicalValues.Clear(); _nullValue = default(T); _haveNullValue = false; }
	}
}
