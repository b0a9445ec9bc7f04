/*
 * Makes the XPO data cache over MS SQL Server learn about changes made outside it, by registering
 * SqlDependency query notifications on the tables and columns that selects read. The static
 * constructor registers two provider strings. Each builds a zero-latency DataCacheNode or
 * DataCacheNodeLocal over this class, which wraps a DataCacheRoot over an MSSqlConnectionProvider.
 * Each ICacheToCacheCommunicationCore call first reports tables whose dependency has fired to the
 * root as dirty, then forwards the call itself. SqlDependency.Start runs in the constructor and
 * Stop in Dispose, both keyed by the same connection string.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Exceptions;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo.DB.Helpers {
	/// <summary>
	/// Factory advertising the cache-root provider key; the static constructor below registers an
	/// instance of it.
	/// </summary>
	public class MSSqlServer2005CacheRootProviderFactory : MSSqlProviderFactory {
		public override string ProviderKey {
			get {
				return MSSql2005SqlDependencyCacheRoot.XpoProviderTypeString_CacheRoot;
			}
		}
		public override bool MeanSchemaGeneration {
			get {
				return false; 
			}
		}
	}

	/// <summary>
	/// Factory advertising the with-cache provider key; the static constructor below registers an
	/// instance of it.
	/// </summary>
	public class MSSqlServer2005WithCacheProviderFactory : MSSqlProviderFactory {
		public override string ProviderKey {
			get {
				return MSSql2005SqlDependencyCacheRoot.XpoProviderTypeString_WithCache;
			}
		}
		public override bool MeanSchemaGeneration {
			get {
				return false;
			}
		}
	}

	public class MSSql2005SqlDependencyCacheRoot : ICacheToCacheCommunicationCore, IDataStoreSchemaExplorer, IDisposable {
		public static string XpoProviderTypeString_CacheRoot = "MSSqlServer2005CacheRoot";
		public static string XpoProviderTypeString_WithCache = "MSSqlServer2005WithCache";
		/// <summary>
		/// Runs once, before the first use of the class, registering both creation delegates and
		/// both factories with DataStoreBase.
		/// </summary>
		static MSSql2005SqlDependencyCacheRoot() {
			DataStoreBase.RegisterDataStoreProvider(XpoProviderTypeString_CacheRoot, new DataStoreCreationFromStringDelegate(CreateProviderFromString_CacheRoot));
			DataStoreBase.RegisterDataStoreProvider(XpoProviderTypeString_WithCache, new DataStoreCreationFromStringDelegate(CreateProviderFromString_WithCache));
			DataStoreBase.RegisterFactory(new MSSqlServer2005CacheRootProviderFactory());
			DataStoreBase.RegisterFactory(new MSSqlServer2005WithCacheProviderFactory());
		}
		/// <summary>
		/// The body is empty, but calling it makes the runtime run the static constructor first, so
		/// both providers become registered.
		/// </summary>
		public static void Register() {
			
		}
		/// <summary>
		/// Differs from CreateProviderFromString_CacheRoot only in wrapping the root in
		/// DataCacheNode rather than DataCacheNodeLocal.
		/// </summary>
		public static IDataStore CreateProviderFromString_WithCache(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			ICacheToCacheCommunicationCore root = CreateSqlDependencyCacheRoot(connectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
			DataCacheNode dataCacheNode = new DataCacheNode(root);
			dataCacheNode.MaxCacheLatency = TimeSpan.Zero;
			return dataCacheNode;
		}
		public static IDataStore CreateProviderFromString_CacheRoot(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			ICacheToCacheCommunicationCore root = CreateSqlDependencyCacheRoot(connectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
			DataCacheNode dataCacheNode = new DataCacheNodeLocal(root);
			dataCacheNode.MaxCacheLatency = TimeSpan.Zero;
			return dataCacheNode;
		}

		protected readonly ICacheToCacheCommunicationCore Root;
		protected readonly SqlConnection Connection;
		protected readonly ISqlGeneratorFormatter SqlFormatter;
		/// <summary>
		/// Per-table tracking state keyed by table name. Entries are created lazily by GetInfo and
		/// never removed, and every access locks the dictionary.
		/// </summary>
		Dictionary<string, TableInfo> Infos = new Dictionary<string, TableInfo>();
		protected MSSql2005SqlDependencyCacheRoot(ICacheToCacheCommunicationCore root, SqlConnection connection, ISqlGeneratorFormatter formatter) {
			this.Root = root;
			this.Connection = connection;
			this.SqlFormatter = formatter;
			// Must run before any SqlDependency is created on this connection string; Dispose
			// calls the matching Stop.
			SqlDependency.Start(this.Connection.ConnectionString);
		}
		public static ICacheToCacheCommunicationCore CreateSqlDependencyCacheRoot(IDataStore nonCachedProvider, SqlConnection connection, ISqlGeneratorFormatter formatter, out IDisposable[] objectsToDisposeOnDisconnect) {
			MSSql2005SqlDependencyCacheRoot result = new MSSql2005SqlDependencyCacheRoot(new DataCacheRoot(nonCachedProvider), connection, formatter);
			// Only this object is handed back for disposal, not the connection or the wrapped
			// provider.
			objectsToDisposeOnDisconnect = new IDisposable[] { result };
			return result;
		}
		public static ICacheToCacheCommunicationCore CreateSqlDependencyCacheRoot(MSSqlConnectionProvider nonCachedProvider, out IDisposable[] objectsToDisposeOnDisconnect) {
			// The provider serves both as the uncached data store and as the SQL formatter, and
			// its Connection must be a SqlConnection or the cast throws.
			return CreateSqlDependencyCacheRoot(nonCachedProvider, (SqlConnection)nonCachedProvider.Connection, nonCachedProvider, out objectsToDisposeOnDisconnect);
		}
		public static ICacheToCacheCommunicationCore CreateSqlDependencyCacheRoot(string sqlConnectionConnectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			IDisposable[] connectionDisposables;
			MSSqlConnectionProvider nonCachedProvider = (MSSqlConnectionProvider)MSSqlConnectionProvider.CreateProviderFromString(sqlConnectionConnectionString, autoCreateOption, out connectionDisposables);
			IDisposable[] rootDisposables;
			ICacheToCacheCommunicationCore result = CreateSqlDependencyCacheRoot(nonCachedProvider, out rootDisposables);

			// Connection disposables come first and root disposables after, so a caller disposing
			// in array order releases the provider before SqlDependency.Stop runs.
			List<IDisposable> toDispose = new List<IDisposable>();
			toDispose.AddRange(connectionDisposables);
			toDispose.AddRange(rootDisposables);
			objectsToDisposeOnDisconnect = toDispose.ToArray();
			return result;
		}
		#region ICacheToCacheCommunicationCore Members

		public DataCacheModificationResult ModifyData(DataCacheCookie cookie, ModificationStatement[] dmlStatements) {
			// Tables written by the statements get their dependency dropped and their modification
			// time set to now before the root sees the change.
			MarkModified(BaseStatement.GetTablesNames(dmlStatements));
			ProcessPossibleAging();
			return Root.ModifyData(cookie, dmlStatements);
		}

		public DataCacheResult NotifyDirtyTables(DataCacheCookie cookie, params string[] dirtyTablesNames) {
			MarkModified(dirtyTablesNames);
			ProcessPossibleAging();
			return Root.NotifyDirtyTables(cookie, dirtyTablesNames);
		}

		public DataCacheResult ProcessCookie(DataCacheCookie cookie) {
			ProcessPossibleAging();
			return Root.ProcessCookie(cookie);
		}

		public DataCacheSelectDataResult SelectData(DataCacheCookie cookie, SelectStatement[] selects) {
			string[] tablesToMarkModifiedAfterSelect;
			// Runs before the select so that tables being read have a live notification
			// registered, or are listed for a dirty report.
			ExtendAgeTrackers(selects, out tablesToMarkModifiedAfterSelect);
			DataCacheSelectDataResult result = Root.SelectData(cookie, selects);
			if(tablesToMarkModifiedAfterSelect!=null && tablesToMarkModifiedAfterSelect.Length > 0) {
				// Reported only after the root's select, with an empty cookie, for tables that got
				// no new dependency in this call.
				Root.NotifyDirtyTables(DataCacheCookie.Empty, tablesToMarkModifiedAfterSelect);
			}
			return result;
		}

		public DataCacheUpdateSchemaResult UpdateSchema(DataCacheCookie cookie, DBTable[] tables, bool dontCreateIfFirstTableNotExist) {
			ProcessPossibleAging();
			return Root.UpdateSchema(cookie, tables, dontCreateIfFirstTableNotExist);
		}

		#endregion

		DBTable[] IDataStoreSchemaExplorer.GetStorageTables(params string[] tables) {
			return ((IDataStoreSchemaExplorer)Root).GetStorageTables(tables);
		}

		string[] IDataStoreSchemaExplorer.GetStorageTablesList() {
			return ((IDataStoreSchemaExplorer)Root).GetStorageTablesList();
		}
		/// <summary>
		/// Collects every table whose registered dependency reports HasChanges, clears it, and
		/// tells the root those tables are dirty in one call.
		/// </summary>
		protected void ProcessPossibleAging() {
			List<string> agedTables;
			lock(Infos) {
				agedTables = new List<string>();
				foreach(TableInfo info in Infos.Values) {
					lock(info) {
						if(info.Dependency == null) {
							continue;
						}
						if(!info.Dependency.HasChanges) {
							continue;
						}
						agedTables.Add(info.TableName);
						// Re-entering the lock on info is allowed because C# locks are reentrant
						// for the same thread.
						MarkModified(info);
					}
				}
				if(agedTables.Count > 0) {
					PerformanceCounters.MSSql2005CacheRootDependencyTriggered.Increment(agedTables.Count);
					// The root is notified while the Infos lock is still held, so concurrent
					// callers wait until the dirty report is done.
					Root.NotifyDirtyTables(DataCacheCookie.Empty, agedTables.ToArray());
				}
			}
		}
		private void MarkModified(TableInfo info) {
			lock(info) {
				info.Dependency = null;
				info.LastTimeModified = DateTime.UtcNow;
			}
		}
		/// <summary>
		/// A null array is ignored, and any unknown name gets a fresh TableInfo before being
		/// marked.
		/// </summary>
		private void MarkModified(params string[] tableNames) {
			if(tableNames == null) { return; }
			for(int i = 0; i < tableNames.Length; i++) {
				TableInfo info = GetInfo(tableNames[i]);
				MarkModified(info);
			}
		}
		private TableInfo GetInfo(string selectedTable) {
			TableInfo existed;
			lock(Infos) {
				if(!Infos.TryGetValue(selectedTable, out existed)) {
					existed = new TableInfo(selectedTable);
					Infos.Add(selectedTable, existed);
				}
				return existed;
			}
		}
		/// <summary>
		/// For each table read by the selects, records the requested columns and either keeps a
		/// live dependency, registers a new one, or lists the table for a dirty report.
		/// </summary>
		private void ExtendAgeTrackers(SelectStatement[] selects, out string[] tablesToMarkModifiedAfterSelect) {
			Dictionary<string, string> tablesToMarkModified = new Dictionary<string, string>();
			ProcessPossibleAging();
			Dictionary<string, Dictionary<string, object>> tablesColumns = BaseStatement.GetTablesColumns(selects);
			foreach(string selectedTable in tablesColumns.Keys) {
				TableInfo info = GetInfo(selectedTable);
				lock(info) {
					foreach(string column in tablesColumns[selectedTable].Keys) {
						// Example: a table tracked with column A and a live dependency is then
						// selected with A and B. B is added, the dependency is dropped and the
						// table is listed. The next select registers a dependency over both A and
						// B.
						if(!info.TrackedColumns.ContainsKey(column)) {
							info.TrackedColumns.Add(column, column);
							if(info.Dependency != null) {
								info.Dependency = null;
								tablesToMarkModified[selectedTable] = selectedTable;
							}
						}
					}
					// A live dependency already covers every tracked column, so nothing more is
					// needed.
					if(info.Dependency != null) {
						continue;
					}
					// A table whose dependency was just dropped for new columns waits for a later
					// select to register one.
					if(tablesToMarkModified.ContainsKey(selectedTable)) {
						continue;
					}
					DateTime now = DateTime.UtcNow;
					// Clamps a modification time that lies ahead of the current clock, so the
					// elapsed time below is never negative.
					if(info.LastTimeModified > now) {
						info.LastTimeModified = now;
					}
					double timeSpanForModificationInSeconds = (now - info.LastTimeModified).TotalSeconds;
					double establishDependencyTime = info.LastTimeTimeToEstablishDependency.TotalMilliseconds;
					if(establishDependencyTime > 100 && establishDependencyTime > timeSpanForModificationInSeconds) {
						tablesToMarkModified[selectedTable] = selectedTable;
						continue;
					}
					// Builds a select of all tracked columns from the table, not only those in the
					// current statements.
					string alias = "Zzz";
					SelectStatement stmt = new SelectStatement();
					stmt.Alias = alias;
					stmt.TableName = selectedTable;
					foreach(string column in info.TrackedColumns.Keys) {
						stmt.Operands.Add(new QueryOperand(column, alias));
					}
					SelectSqlGenerator generator = new SelectSqlGenerator(SqlFormatter);
					Query query = generator.GenerateSql(stmt);
					SqlCommand command = Connection.CreateCommand();
					try {
						command.CommandText = query.Sql;
						// The dependency is attached before execution because running the command
						// is what subscribes it to change notifications.
						info.Dependency = new SqlDependency(command);
						DateTime startTime = DateTime.UtcNow;
						command.ExecuteNonQuery();
						DateTime endTime = DateTime.UtcNow;
						TimeSpan time = endTime-startTime;
						// A negative span from a clock adjustment is ignored, keeping the previous
						// timing.
						if(time >= TimeSpan.Zero) {
							info.LastTimeTimeToEstablishDependency = time;
						}
						PerformanceCounters.MSSql2005CacheRootDependencyEstablished.Increment() ;
					} catch {
						info.Dependency = null;
						throw;
					} finally {
						if(command != null) {
							((IDisposable)command).Dispose();
						}
					}
				}
			}
			// Callers always get an array here, empty when no table needs a dirty report.
			if(tablesToMarkModified.Count == 0) {
				tablesToMarkModifiedAfterSelect = new string[0];
			} else {
				tablesToMarkModifiedAfterSelect = new List<string>(tablesToMarkModified.Keys).ToArray();
			}
		}
		#region IDisposable Members

		void IDisposable.Dispose() {
			SqlDependency.Stop(this.Connection.ConnectionString);
		}
		#endregion
		/// <summary>
		/// Tracking state for one table, mutated only while holding a lock on the instance itself.
		/// </summary>
		class TableInfo {
			public readonly string TableName;
			/// <summary>
			/// Null means no notification is registered. It is set when a table is marked modified,
			/// and when new columns appear.
			/// </summary>
			public SqlDependency Dependency;
			/// <summary>
			/// Used as a set: each key maps to itself and only the keys are read.
			/// </summary>
			public readonly Dictionary<string, object> TrackedColumns = new Dictionary<string, object>();
			public DateTime LastTimeModified = DateTime.MinValue;
			public TimeSpan LastTimeTimeToEstablishDependency = TimeSpan.Zero;
			public TableInfo(string tableName) {
				this.TableName = tableName;
			}
		}
	}
} 
