/*
 * Gives the app one place to read and write its local data: projects, sections, sensors, images,
 * thresholds, mixes, gradients, producers, plants and approved producer mixes. Each entity type
 * has its own repository. The repositories share one Realm database, or are mock repositories that
 * need no database in mockup mode. Writes share one Realm write transaction stored in a field. A
 * repository's StartTransaction receives that field by reference, changes are made to managed
 * objects while the write is open, and CommitTransaction or CancelTransaction closes it. Most
 * reads drop deleted records and limit results to the current account's company. A retrying
 * migration moves images from legacy files into the database.
 */
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices.Mock;
using Core.Utility;
using Core.Utility.Extentions;
using Realms;
using Realms.Sync;
using Realms.Sync.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Utility.Extentions;

namespace Core.DAL.DBServices
{
    /// <summary>
    /// Only MarkRead and SetProjectToReadOnly take ThreadResourceManager.DBLocker. The other write
    /// methods here take no lock of their own.
    /// </summary>
    public class DALServiceManager
    {
        #region REPOSITORIES
        /// <summary>
        /// In Realm mode the constructor builds every repository over the same Realm instance. A
        /// write opened through any one of them therefore also covers changes made to managed
        /// objects of the other entity types.
        /// </summary>
        private IRepository<Project> _projectDAO;
        private IRepository<Section> _sectionDAO;
        private IRepository<Sensor> _sensorDAO;
        private IRepository<LocalImage> _imageDAO;
        private IRepository<ConcreteMix> _mixDAO;
        private IRepository<Producer> _producerDAO;
        private IRepository<Plant> _plantDAO;
        private IRepository<ParameterThreshold> _thresholdDAO;
        private IRepository<Gradient> _gradientDAO;
        private IRepository<ApprovedProducerMix> _approvedMixDAO;
        #endregion

        /// <summary>
        /// Records of this company are listed for anonymous users and users without a company, next
        /// to records that have no company at all. Do not change the value, since stored records
        /// are matched against it.
        /// </summary>
        private const string PrinoRexStaffCompanyUUID = "d06fd794-3cca-4385-947e-9dd30e3638b1";

        /// <summary>
        /// Holds the instance returned by UISingleton. Because the field is volatile, every thread
        /// reads the reference that was assigned last.
        /// </summary>
        private static volatile DALServiceManager _instance;
        /// <summary>
        /// Stays null in mockup mode, because only the non-mock branch of the constructor assigns
        /// it. StartTransaction therefore fails there.
        /// </summary>
        public Realm realm { get; private set; }
        /// <summary>
        /// The one write shared by every method of this manager. A non-null value means a write was
        /// begun through this manager and has not yet been committed or cancelled. Repository
        /// StartTransaction calls fill it through a ref parameter.
        /// </summary>
        private Realms.Transaction _transaction;

        /// <summary>
        /// The environment this manager's Realm was opened for. UISingleton compares it with the
        /// app's current environment to decide whether the cached instance is still usable.
        /// </summary>
        private string EnvironmentOfRealm = "Production";

        /// <summary>
        /// The default "Production" argument is swapped for the app's configured environment, so a
        /// plain new DALServiceManager() follows the app setting. Any other string opens that
        /// environment's Realm directly, whatever the app is set to.
        /// </summary>
        public DALServiceManager(string environment = "Production")
        {
            if ("Production".Equals(environment))
            {
                environment = Properties.AppProperties.Instance().Environment;
            }

            EnvironmentOfRealm = environment;

            if (!GlobalValues.IsMockup)
            {
                // DBResourceManager returns the Realm for the chosen environment. Every repository
                // below is built over this same instance, which is why one shared transaction
                // covers them all.
                realm = DBResourceManager.GetRealmInstance(EnvironmentOfRealm);

                _projectDAO = new ImpProjectRepository(realm);
                _sectionDAO = new ImpSectionRepository(realm);
                _sensorDAO = new ImpSensorRepository(realm);
                _imageDAO = new ImpLocalImageRepository(realm);
                _thresholdDAO = new ImpParameterThresholdRepository(realm);
                _mixDAO = new ImpConcreteMixRepository(realm);
                _gradientDAO = new ImpGradientRepository(realm);
                _producerDAO = new ImpProducerRepository(realm);
                _plantDAO = new ImpPlantRepository(realm);
                _approvedMixDAO = new ImpApprovedMixRepository(realm);
            }
            else
            {
                // Mock repositories take no Realm. Data kept in them can be wiped by CleanMockDB.
                _imageDAO = new ImpLocalImageMockRepository();
                _projectDAO = new ImpProjectMockRepository();
                _sectionDAO = new ImpSectionMockRepository();
                _sensorDAO = new ImpSensorMockRepository();
                _thresholdDAO = new ImpParameterThresholdMockRepository();
                _mixDAO = new ImpConcreteMixMockRepository();
                _gradientDAO = new ImpGradientMockRepository();
                _producerDAO = new ImpProducerMockRepository();
                _plantDAO = new ImpPlantMockRepository();
                _approvedMixDAO = new ImpApprovedMixRepository(realm);
            }
        }

        /// <summary>
        /// Only the Realm-backed image repository can resolve the reference. With the mock
        /// repository the as-cast gives null and the method returns null. The thread-safe reference
        /// lets a LocalImage taken on another thread be used on the thread that calls this method.
        /// </summary>
        public LocalImage ResolveReference(ThreadSafeReference.Object<LocalImage> imageReference)
        {
            return (_imageDAO as ImpLocalImageRepository)?.ResolveReference(imageReference);
        }

        /// <summary>
        /// On every call the cached instance's environment is checked against AppProperties.
        /// Example: the instance was built for "Production" and the app then switches to "Test".
        /// The next call drops the old instance and returns a new manager over the "Test" Realm.
        /// </summary>
        public static DALServiceManager UISingleton()
        {
            // App envrionment changed, db env needs to be updated immediately
            if (_instance != null && !_instance.EnvironmentOfRealm.Equals(Properties.AppProperties.Instance().Environment))
            {
                _instance = null;
            }

            if (_instance == null)
            {
                // For now we only support data query in upper layer code
                // all write/update/delete features happen inside DBLockScope()
                _instance = new DALServiceManager(Properties.AppProperties.Instance().Environment);
            }

            return _instance;
        }

        #region CIRCLE OPERATIONS

        /// <summary>
        /// If a write is already held, the method returns true, so nested callers join the outer
        /// write instead of starting another. It returns false when there is no Realm (mockup). It
        /// also returns false when the Realm is already in a write begun somewhere else: no new
        /// write is begun then, and _transaction stays null.
        /// </summary>
        public bool StartTransaction()
        {
            if (_transaction != null)
            {
                return true;
            }

            if (realm == null)
            {
                return false;
            }

            if (!realm.IsInTransaction)
            {
                _transaction = realm.BeginWrite();
            }

            return _transaction != null;
        }

        /// <summary>
        /// Returns false when this manager holds no write. The commit runs only while the Realm is
        /// still in a write and open. Otherwise the field is cleared and true is returned. If the
        /// commit throws, the error is logged and false is returned, and _transaction is not
        /// cleared.
        /// </summary>
        public bool CommitTransaction()
        {
            if (_transaction == null)
            {
                return false;
            }

            if (realm.IsInTransaction && !realm.IsClosed)
            {
                try
                {
                    _transaction.Commit();
                }
                catch (Exception ex)
                {
                    Core.Utility.Logger.Debug(ex);
                    return false;
                }
            }

            _transaction = null;
            return true;
        }

        /// <summary>
        /// Disposing a Realm transaction that was never committed rolls back its changes. The field
        /// is cleared in every case once a write was held, so the next StartTransaction begins a
        /// new write.
        /// </summary>
        public bool CancelTransaction()
        {
            if (_transaction == null)
            {
                return false;
            }

            if (realm.IsInTransaction)
            {
                _transaction.Dispose();
            }

            _transaction = null;
            return true;
        }

        /// <summary>
        /// Returns at once. The deletions run later on a thread-pool thread. They always target the
        /// "Production" Realm, whatever environment this manager was opened for.
        /// </summary>
        public void CleanDBAsyncAtLogout()
        {
            // This will encrypt the data in case someone wants to get data in db at next user login 
            // when using the locked screen time
            Realm.GetInstance().Config.EncryptionKey = new byte[233];

            // Realm instances are bound to the thread that opened them. The background task
            // therefore builds its own repositories instead of using this manager's realm.
            Task.Run(() =>
            {
                IRepository<Project> _projectRepo;
                IRepository<ConcreteMix> _mixRepo;
                IRepository<ParameterThreshold> _thresholdRepo;

                if (GlobalValues.IsMockup)
                {
                    _projectRepo = new ImpProjectMockRepository();
                    _thresholdRepo = new ImpParameterThresholdMockRepository();
                    _mixRepo = new ImpConcreteMixMockRepository();
                }
                else
                {
                    // Each repository receives its own GetRealmInstance result, opened on the
                    // background thread.
                    _projectRepo = new ImpProjectRepository(DBResourceManager.GetRealmInstance("Production"));
                    _mixRepo = new ImpConcreteMixRepository(DBResourceManager.GetRealmInstance("Production"));
                    _thresholdRepo = new ImpParameterThresholdRepository(DBResourceManager.GetRealmInstance("Production"));
                }

                // Clean dabase both for cloud user and local user after they logout
                _projectRepo.Delete(project => project.CompanyUUID != null && project.CompanyUUID != string.Empty, true);
                // Only records with a non-empty CompanyUUID are removed, so projects, mixes and
                // thresholds that have no company stay in the database.
                _mixRepo.Delete(mix => mix.CompanyUUID != null && mix.CompanyUUID != string.Empty, true);
                _thresholdRepo.Delete(threshold => threshold.CompanyUUID != null && threshold.CompanyUUID != string.Empty, true);
            });
        }

        /// <summary>
        /// Set to zero at the start of each MigrateDBV1ToV2 pass. Any increment during the pass
        /// causes another pass.
        /// </summary>
        private int failureCountOnMigrationDBV1ToV2;

        /// <summary>
        /// Picks non-deleted sections whose ImageLink ends in ".section" (case-insensitive), most
        /// recently edited first. It assigns to managed objects, so it must run inside the write
        /// opened by MigrateDBV1ToV2.
        /// </summary>
        private async Task MigrateSectionDBV1ToV2()
        {
            IEnumerable<Section> sections = _sectionDAO.Get(section => section.IsDeleted == false && section.ImageLink != null && section.ImageLink != string.Empty && section.ImageLink.EndsWith(".section", StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(sensor => sensor.EditedAt));

            // Count() runs the query. An empty result means there is nothing left to migrate, and
            // nothing is counted as a failure.
            if (sections == null || sections.Count() == 0)
            {
                return;
            }

            foreach (var section in sections)
            {
                // Drops the directory and the extension. Example: "images/abc.section" becomes
                // "abc", the name used to look up the stored image.
                string imageName = Path.GetFileNameWithoutExtension(section.ImageLink);
                byte[] imageByte = await FileManager.GetImageByteFromSmartRockAsync(imageName);

                if (imageByte != null)
                {
                    section.Image = new LocalImage() { ImageBytes = imageByte };
                    // The link becomes the bare name. It no longer ends in ".section", so this
                    // section is skipped on any later pass.
                    section.ImageLink = imageName;
                }
                else if (await FileManager.IsImageExistInSmartRockAsync(imageName))
                {
                    // A file that exists but cannot be read does not stop the loop. The section
                    // keeps its old link and is counted, which makes the whole migration retry.
                    // A missing file keeps the old link too, but a retry cannot bring it back.
                    failureCountOnMigrationDBV1ToV2++;
                }
            }
        }

        /// <summary>
        /// Same steps as the section pass, for sensors whose ImageLink ends in ".sensor". Unlike
        /// the section pass, ImageLink is left as it is after the image is stored.
        /// </summary>
        private async Task MigrateSensorDBV1ToV2()
        {
            IEnumerable<Sensor> sensors = _sensorDAO.Get(sensor => sensor.IsDeleted == false && sensor.ImageLink != null && sensor.ImageLink != string.Empty && sensor.ImageLink.EndsWith(".sensor", StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(sensor => sensor.EditedAt));

            if (sensors == null || sensors.Count() == 0)
            {
                return;
            }

            foreach (var sensor in sensors)
            {
                string imageName = Path.GetFileNameWithoutExtension(sensor.ImageLink);
                byte[] imageByte = await FileManager.GetImageByteFromSmartRockAsync(imageName);

                if (imageByte != null)
                {
                    sensor.Image = new LocalImage() { ImageBytes = imageByte };
                }
                else if (await FileManager.IsImageExistInSmartRockAsync(imageName))
                {
                    // A file that exists but could not be read counts as a failure and makes the
                    // whole migration run again. A missing file is not counted.
                    failureCountOnMigrationDBV1ToV2++;
                }
            }
        }

        /// <summary>
        /// One pass runs the section step, then the sensor step, inside a single write and commits
        /// once. All images found in a pass are therefore committed together. Any failed start,
        /// failed commit, exception or unreadable file leads to a 10-second wait and another full
        /// pass. This repeats until a pass ends with a zero count.
        /// </summary>
        public async Task MigrateDBV1ToV2()
        {
            failureCountOnMigrationDBV1ToV2 = 0;
            
            // In mockup mode there is no Realm, so this start fails and the pass counts one
            // failure.
            if (!StartTransaction())
            {
                failureCountOnMigrationDBV1ToV2++;
            }
            else
            {
                // The existance of transaction is to guarantee the atomicity of all common write/update operations
                try
                {
                    await MigrateSectionDBV1ToV2();
                    await MigrateSensorDBV1ToV2();

                    // It involves save operation to local db file. failures may happen, caused by unexpected events, store full, etc.
                    if (!CommitTransaction())
                    {
                        failureCountOnMigrationDBV1ToV2++;
                    }
                }
                catch
                {
                    // Rolls back every image assigned earlier in this pass before the failure is
                    // counted.
                    CancelTransaction();
                    failureCountOnMigrationDBV1ToV2++;
                }
            }            

            if (failureCountOnMigrationDBV1ToV2 == 0)
            {
                // Set only after a pass that ended with zero failures.
                Properties.AppProperties.Instance().NeedDBMigrationV1ToV2 = true;
            }
            else
            {
                await Task.Delay(TimeSpan.FromSeconds(10));
                // The retry is a recursive await. The returned task completes only after some
                // later pass succeeds.
                await MigrateDBV1ToV2();
            }
        }

        #endregion

        #region PROJECT 
        /// <summary>
        /// If the project has no company, it takes the user's company, or an empty string when the
        /// user has none. The user defaults to Account.Current. With commit true, PlatformUserUUIDs
        /// is set to the user's UUID. GetActiveProjectsResult shows non-staff company users only
        /// projects where that field is not empty.
        /// </summary>
        public bool Add(Project project, bool commit = true, Account user = null)
        {
            if (user == null)
            {
                user = Account.Current;
            }

            if (string.IsNullOrEmpty(project.CompanyUUID))
            {
                project.CompanyUUID = user.CompanyUUID ?? string.Empty;
            }

            // The shared field is passed by reference so the repository can begin and store the
            // write. With commit false, the caller later closes it with CommitTransaction or
            // CancelTransaction.
            _projectDAO.StartTransaction(ref _transaction);

            // We just record local created for cloud sites
            if (commit)
            {
                project.PlatformUserUUIDs = user.UUID;
            }

            return _projectDAO.Add(project, commit);
        }

        /// <summary>
        /// dbEntity is the stored object and entity carries the new values. The call with false
        /// opens the write without committing. Primitive fields are then copied onto dbEntity,
        /// EditedAt is stamped, and everything is committed together. An exception rolls everything
        /// back and returns false.
        /// </summary>
        public bool Update(Project entity, Project dbEntity)
        {
            Update(dbEntity, false);
            try
            {
                VersusTool<Project, Project>.CopyPrimitiveFields(entity, dbEntity);
                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        /// <summary>
        /// With commit false the write is left open. AddSectionToProject, Archive, Rearchive and
        /// the two-argument Update rely on this to make further changes before committing.
        /// </summary>
        public bool Update(Project project, bool commit = true)
        {
            _projectDAO.StartTransaction(ref _transaction);
            return _projectDAO.Update(project, commit);
        }

        /// <summary>
        /// Unlike Update, this overload does not hand the shared transaction to the repository.
        /// </summary>
        public bool MarkDeleted(Project project, bool commit = true)
        {
            return _projectDAO.MarkDeleted(project, commit);
        }

        /// <summary>
        /// A project that is already read returns true without opening a write. Otherwise the
        /// project, each of its sections and each sensor in them are flagged read in one write,
        /// whether or not they are deleted. Example: one project with 2 sections of 3 sensors each
        /// sets 1 + 2 + 6 = 9 flags.
        /// </summary>
        public bool MarkRead(Project project, bool commit = true)
        {
            if (project.IsRead)
            {
                return true;
            }

            lock (ThreadResourceManager.DBLocker)
            {
                try
                {
                    _projectDAO.StartTransaction(ref _transaction);
                    _projectDAO.Update(project, false);
                    project.IsRead = true;

                    // The ?. skips a null Sections or Sensors list instead of throwing, so partly
                    // loaded graphs are still marked.
                    project.Sections?.ForEach(section =>
                    {
                        section.IsRead = true;

                        section.Sensors?.ForEach(sensor =>
                        {
                            sensor.IsRead = true;
                        });
                    });

                    // With commit false the write stays open and the caller must close it.
                    if (commit)
                    {
                        CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    Core.Utility.Logger.Debug(ex);
                    CancelTransaction();
                    return false;
                }
            }

            return true;
        }

        public Project GetProjectByUUID(string uuid)
        {
            return _projectDAO.FindByUUID(uuid);
        }

        /// <summary>
        /// Anonymous users, or users with no company, see projects with no company plus those of
        /// the PrinoRexStaffCompanyUUID company. Every other user sees only their own company's
        /// projects, compared case-insensitively.
        /// </summary>
        public IEnumerable<Project> GetActiveProjects()
        {
            Account user = Account.Current;
            var companyUUID = user.UUID;

            if ((user.IsAnonymous || user.CompanyUUID == null))
            {
                // Every branch orders newest CreatedAt first. Archived and deleted projects never
                // appear.
                return _projectDAO.Get(project => project.IsDeleted == false && project.IsArchived == false
             && (string.IsNullOrEmpty(project.CompanyUUID) || project.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
            else if (companyUUID == null)
            {
                return _projectDAO.Get(project => project.IsDeleted == false && project.IsArchived == false
                && project.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
            else
            {
                return _projectDAO.Get(project => project.IsDeleted == false && project.IsArchived == false
                && project.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
        }

        /// <summary>
        /// Returns a Realm query result rather than the sequence Get returns. The anonymous branch
        /// matches GetActiveProjects. Staff users see all projects of their company. Other company
        /// users see only projects with a non-empty PlatformUserUUIDs, which Add fills when commit
        /// is true.
        /// </summary>
        public IQueryable<Project> GetActiveProjectsResult()
        {
            Account user = Account.Current;
            var companyUUID = user.UUID;

            if ((user.IsAnonymous || user.CompanyUUID == null))
            {
                return _projectDAO.GetQueryResult(project => project.IsDeleted == false && project.IsArchived == false 
                && (string.IsNullOrEmpty(project.CompanyUUID) || project.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
            else if (companyUUID == null)
            {
                return _projectDAO.GetQueryResult(project => project.IsDeleted == false && project.IsArchived == false
                && project.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
            else if (user.IsStaff)
            {
                return _projectDAO.GetQueryResult(project => project.IsDeleted == false && project.IsArchived == false
                   && project.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(project => project.CreatedAt));

            }
            else
            {
                return _projectDAO.GetQueryResult(project => project.IsDeleted == false && project.IsArchived == false
                   && project.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(project.PlatformUserUUIDs),
                 query => query.OrderByDescending(project => project.CreatedAt));
            }
        }

        /// <summary>
        /// No company filter: every non-deleted archived project is returned, most recently
        /// archived first.
        /// </summary>
        public IEnumerable<Project> GetArchivedProjects()
        {
            return _projectDAO.Get(project => project.IsDeleted == false && project.IsArchived == true,
            query => query.OrderByDescending(project => project.ArchivedAt));
        }

        /// <summary>
        /// Unlike GetArchivedProjects, this result keeps only archived projects that have no
        /// company.
        /// </summary>
        public IQueryable<Project> GetArchivedProjectsResult()
        {
            return _projectDAO.GetQueryResult(project => project.IsDeleted == false 
            && string.IsNullOrEmpty(project.CompanyUUID) 
            && project.IsArchived == true,
            query => query.OrderByDescending(project => project.ArchivedAt));
        }

        /// <summary>
        /// Update(project, false) opens the write, so the flag and timestamps are stored together on
        /// commit; the EditedAt stamp lets the sync see the change.
        /// </summary>
        public bool Archive(Project project)
        {
            Update(project, false);

            project.IsArchived = true;
            project.ArchivedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
            // EditedAt and ArchivedAt get the same stamp, so both show the same second.
            project.EditedAt = project.ArchivedAt;

            return CommitTransaction();
        }


        /// <summary>
        /// Clears the archived flag so the project shows up in the active lists again. ArchivedAt
        /// keeps its old value, and only EditedAt is stamped.
        /// </summary>
        public bool Rearchive(Project project)
        {
            Update(project, false);

            project.IsArchived = false;
            project.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();

            return CommitTransaction();
        }

        /// <summary>
        /// A null user is treated like an anonymous one here, rather than defaulting to
        /// Account.Current. The anonymous branch drops deleted, archived and demo projects. The
        /// company branch drops only demo projects, so deleted and archived projects of that
        /// company are included.
        /// </summary>
        public IEnumerable<Project> GetSyncProjects(Account user = null)
        {
            if (user == null || user.IsAnonymous || user.CompanyUUID == null)
            {
                return _projectDAO.Get(project => project.IsDeleted == false && project.IsArchived == false && project.IsDemo == false
                && (string.IsNullOrEmpty(project.CompanyUUID) || project.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
            else
            {
                return _projectDAO.Get(project => project.IsDemo == false
                && project.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(project => project.CreatedAt));
            }
        }

        /// <summary>
        /// Returns non-deleted, non-demo projects that are not yet read-only and have no company or
        /// belong to the staff company. Archived projects are included. Once SetProjectToReadOnly
        /// marks a project, it leaves this result.
        /// </summary>
        public IQueryable<Project> GetTransferProjectsResult()
        {
            return _projectDAO.GetQueryResult(project => project.IsDeleted == false && project.IsDemo == false && project.IsReadOnly == false
                   && (string.IsNullOrEmpty(project.CompanyUUID) || project.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                query => query.OrderByDescending(project => project.CreatedAt));
        }

        /// <summary>
        /// A null or empty list returns true without opening a write. Otherwise every project gets
        /// the same readOnlyMarkedAt stamp, and all of them are committed in one write, or rolled
        /// back together on an exception.
        /// </summary>
        public bool SetProjectToReadOnly(IList<Project> projectsToTransfer)
        {
            var readOnlyMarkedAt = DateTimeTool.GetUTCDateTimeStampInSecond();

            if (!(projectsToTransfer != null && projectsToTransfer.Count > 0))
            {
                return true;
            }

            // The DB lock keeps another thread that also takes DBLocker from opening or closing
            // the shared write while this loop runs.
            lock (ThreadResourceManager.DBLocker)
            {
                _projectDAO.StartTransaction(ref _transaction);

                try
                {
                    foreach (Project project in projectsToTransfer)
                    {
                        project.IsReadOnly = true;
                        project.EditedAt = readOnlyMarkedAt;
                    }

                    return CommitTransaction();
                }
                catch (Exception ex)
                {
                    Core.Utility.Logger.Debug(ex);
                    CancelTransaction();
                    return false;
                }
            }
        }

        /// <summary>
        /// Update(project, false) opens the write. The section is then added without committing and
        /// appended to project.Sections. With commit false, no timestamps are set, the write stays
        /// open, and the method returns true. With commit true, CreatedAt and EditedAt get the same
        /// stamp before the single commit.
        /// </summary>
        public bool AddSectionToProject(Section section, Project project, bool commit = true)
        {
            Update(project, false);

            try
            {
                _sectionDAO.Add(section, false);
                project.Sections.Add(section);

                // In Realm mode, a Project already set on the section is left as it is. It is
                // assigned only when it is missing or when running on mocks.
                if (GlobalValues.IsMockup || section.Project == null)
                    section.Project = project;

                if (commit)
                {
                    var createdAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    section.CreatedAt = createdAt;
                    section.EditedAt = createdAt;
                    return CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                Core.Utility.Logger.Debug(ex);
                CancelTransaction();
                return false;
            }

            return true;
        }
        #endregion

        #region SECTION
        /// <summary>
        /// Same flow as the Project overload: open the write, copy primitive fields onto the stored
        /// section, stamp EditedAt, commit, and roll back on an exception.
        /// </summary>
        public bool Update(Section entity, Section dbEntity)
        {
            Update(dbEntity, false);
            try
            {
                VersusTool<Section, Section>.CopyPrimitiveFields(entity, dbEntity);
                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        /// <summary>
        /// With commit false the write stays open for the caller to close.
        /// </summary>
        public bool Update(Section section, bool commit = true)
        {
            _sectionDAO.StartTransaction(ref _transaction);
            return _sectionDAO.Update(section, commit);
        }

        public bool MarkDeleted(Section section, bool commit = true)
        {
            return _sectionDAO.MarkDeleted(section, commit);
        }

        /// <summary>
        /// Flags the section and every sensor in it as read, in one write taken under the DB lock.
        /// A section that is already read returns true at once.
        /// </summary>
        public bool MarkRead(Section section, bool commit = true)
        {
            if (section.IsRead)
            {
                return true;
            }
            lock (ThreadResourceManager.DBLocker)
            {
                try
                {
                    _sectionDAO.StartTransaction(ref _transaction);
                    _sectionDAO.Update(section, false);
                    section.IsRead = true;

                    section.Sensors?.ForEach(sensor =>
                    {
                        sensor.IsRead = true;
                    });

                    if (commit)
                    {
                        CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    Core.Utility.Logger.Debug(ex);
                    CancelTransaction();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks the section up by UUID only. Deleted sections are returned too.
        /// </summary>
        public Section GetSectionByUUID(string uuid)
        {
            return _sectionDAO.FindByUUID(uuid);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the user has no active projects. Otherwise the
        /// non-deleted sections of all those projects are merged and sorted newest CreatedAt first
        /// across projects.
        /// </summary>
        public IEnumerable<Section> GetActiveSections()
        {
            IEnumerable<Project> projects = GetActiveProjects();
            if (projects == null || !projects.Any())
            {
                return null;
            }

            List<Section> sections = new List<Section>();
            foreach (var project in projects)
            {
                IEnumerable<Section> newSections = project.Sections.Where(section => section.IsDeleted == false);
                sections.AddRange(newSections);
            }

            return sections.OrderByDescending(section => section.CreatedAt);
        }

        /// <summary>
        /// Returns null for an unknown UUID or a missing Sections list. The project's own deleted
        /// or archived state is not checked here.
        /// </summary>
        public IEnumerable<Section> GetActiveSectionsByProjectUUID(string projectUUID)
        {
            Project project = this._projectDAO.FindByUUID(projectUUID);
            if (project == null)
            {
                return null;
            }

            IList<Section> sections = project.Sections;
            if (sections == null)
            {
                return null;
            }

            IEnumerable<Section> activeSections = sections.Where(section => section.IsDeleted == false);
            if (activeSections == null)
            {
                return null;
            }

            return activeSections.OrderByDescending(section => section.CreatedAt);
        }

        /// <summary>
        /// Same result as the UUID overload, for a project object the caller already holds.
        /// </summary>
        public IEnumerable<Section> GetActiveSectionsByProject(Project projectInDB)
        {
            if (projectInDB == null)
            {
                return null;
            }

            IList<Section> sections = projectInDB.Sections;
            if (sections == null)
            {
                return null;
            }

            IEnumerable<Section> activeSections = sections.Where(section => section.IsDeleted == false);
            if (activeSections == null)
            {
                return null;
            }

            return activeSections.OrderByDescending(section => section.CreatedAt);
        }

        #endregion

        #region SENSOR

        /// <summary>
        /// Before the new sensor is added, non-deleted sensors with the same MAC in the section's
        /// project are compared with it one by one. Each older one is marked deleted, and if any
        /// existing sensor is newer, the new sensor itself is stored as deleted. Example: new
        /// EditedAt 200 against existing 150 deletes the existing sensor. Against 250, the new
        /// sensor is added but flagged deleted.
        /// </summary>
        public bool AddSensorToSection(Sensor sensor, Section section, bool commit = true)
        {
            try
            {
                // Opens the write first, so the IsDeleted changes made to existing sensors are
                // part of it.
                Update(section, false);
                var project = section.Project;

                // If the section's project is deleted or archived, or has no live section, this
                // returns null and no duplicate check is done.
                IEnumerable<Sensor> activeSensors = GetAllActiveSensorsByMac(sensor.MacAddress, project);

                if (activeSensors != null && activeSensors.Any())
                {
                    foreach (var activeSensor in activeSensors)
                    {
                        if (CompareSensorAge(sensor, activeSensor))
                        {
                            activeSensor.IsDeleted = true;
                        }
                        else
                        {
                            sensor.IsDeleted = true;
                        }
                    }
                }

                if (commit)
                {
                    // The stamps are set after the age comparison, so the comparison used the
                    // timestamps the incoming sensor arrived with.
                    var createdAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    sensor.CreatedAt = createdAt;
                    sensor.EditedAt = createdAt;
                }

                _sensorDAO.Add(sensor, false);
                CheckDuplicatedMixAndThreshold(sensor);
                section.Sensors.Add(sensor);

                if (GlobalValues.IsMockup)
                    sensor.Section = section;

                if (commit)
                {
                    return CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                Core.Utility.Logger.Debug(ex);
                CancelTransaction();
            }

            // Reached only after an exception was caught and the write was rolled back.
            return false;
        }

        /// <summary>
        /// If a ConcreteMix or ParameterThreshold with the sensor's MixUUID or ThresholdUUID is
        /// already stored, the sensor's Mix or Threshold link is set to null. Realm.Find looks the
        /// object up by its primary key.
        /// </summary>
        private void CheckDuplicatedMixAndThreshold(Sensor sensor)
        {
            if (realm.Find("ConcreteMix", sensor.MixUUID) != null)
            {
                sensor.Mix = null;
            }

            if (realm.Find("ParameterThreshold", sensor.ThresholdUUID) != null)
            {
                sensor.Threshold = null;
            }
        }

        /// <summary>
        /// Returns true when activeSensor counts as older and should be deleted. EditedAt is used
        /// when both values are set. Otherwise CreatedAt is used, and a zero CreatedAt on either
        /// side also gives true. Example: EditedAt 0 on both, CreatedAt 100 (new) against 90 gives
        /// true. Equal EditedAt values give false, which marks the new sensor deleted.
        /// </summary>
        private bool CompareSensorAge(Sensor sensor, Sensor activeSensor)
        {
            if (hasValidDate(sensor.EditedAt) && hasValidDate(activeSensor.EditedAt))
            {
                return activeSensor.EditedAt < sensor.EditedAt;
            }

            return (!hasValidDate(sensor.CreatedAt) || !hasValidDate(activeSensor.CreatedAt)) ||
                    activeSensor.CreatedAt < sensor.CreatedAt;
        }

        /// <summary>
        /// Zero is taken to mean the timestamp was never set.
        /// </summary>
        private bool hasValidDate(long date)
        {
            return date != 0;
        }

        /// <summary>
        /// Same flow as the other two-argument Update overloads: copy primitive fields, stamp
        /// EditedAt, commit, roll back on an exception.
        /// </summary>
        public bool Update(Sensor entity, Sensor dbEntity)
        {
            Update(dbEntity, false);
            try
            {
                VersusTool<Sensor, Sensor>.CopyPrimitiveFields(entity, dbEntity);

                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();

                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        /// <summary>
        /// With commit false the write stays open for the caller to close.
        /// </summary>
        public bool Update(Sensor sensor, bool commit = true)
        {
            _sensorDAO.StartTransaction(ref _transaction);
            return _sensorDAO.Update(sensor, commit);
        }

        public bool MarkDeleted(Sensor sensor, bool commit = true)
        {
            return _sensorDAO.MarkDeleted(sensor, commit);
        }

        /// <summary>
        /// Sets only this sensor's read flag, under the DB lock. A sensor that is already read
        /// returns true without a write.
        /// </summary>
        public bool MarkRead(Sensor sensor, bool commit = true)
        {
            if (sensor.IsRead)
            {
                return true;
            }
            lock (ThreadResourceManager.DBLocker)
            {
                try
                {
                    _sensorDAO.StartTransaction(ref _transaction);
                    _sensorDAO.Update(sensor, false);
                    sensor.IsRead = true;

                    if (commit)
                    {
                        CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    Core.Utility.Logger.Debug(ex);
                    CancelTransaction();
                    return false;
                }
            }

            return true;
        }

        public Sensor GetSensorByUUID(string uuid)
        {
            return _sensorDAO.FindByUUID(uuid);
        }

        /// <summary>
        /// With a project: returns null for a deleted or archived project or one with no live
        /// section, otherwise that project's live sensors sorted newest CreatedAt first. Without a
        /// project: collects sensors across all active projects with no sort, so they come in
        /// project order and then section order.
        /// </summary>
        public IEnumerable<Sensor> GetAllActiveSensors(Project project = null)
        {
            var sensors = new List<Sensor>();
            if (project != null)
            {
                if (project.IsDeleted || project.IsArchived)
                {
                    return null;
                }

                IEnumerable<Section> sections = project.Sections?.Where(section => section.IsDeleted == false);

                if (sections == null || !sections.Any())
                {
                    return null;
                }

                foreach (var section in sections)
                {
                    var newSensors = section.Sensors.Where(sensor => sensor.IsDeleted == false);
                    sensors.AddRange(newSensors);
                }

                return sensors.OrderByDescending(section => section.CreatedAt);
            }

            // Returns null rather than an empty list when the user has no active projects.
            IEnumerable<Project> projects = GetActiveProjects();
            if (projects == null || !projects.Any())
            {
                return null;
            }

            foreach (var prj in projects)
            {
                foreach (var section in prj.Sections.Where(section => section.IsDeleted == false))
                {
                    var newSensors = section.Sensors.Where(sensor => sensor.IsDeleted == false);
                    sensors.AddRange(newSensors);
                }
            }

            return sensors;
        }

        /// <summary>
        /// Same collection as GetAllActiveSensors without a project, except that sensors in demo
        /// projects are left out.
        /// </summary>
        public IEnumerable<Sensor> GetSmartHubSensors()
        {
            var sensors = new List<Sensor>();

            IEnumerable<Project> projects = GetActiveProjects();
            if (projects == null || !projects.Any())
            {
                return null;
            }

            foreach (var prj in projects)
            {
                // Demo project will not show up in the smart hub list
                if (prj.IsDemo)
                {
                    continue;
                }

                foreach (var section in prj.Sections.Where(section => section.IsDeleted == false))
                {
                    var newSensors = section.Sensors.Where(sensor => sensor.IsDeleted == false);

                    sensors.AddRange(newSensors);
                }
            }

            return sensors;
        }

        /// <summary>
        /// Within a project, only that project's active sections are searched. Without a project,
        /// anonymous users and users with no company get every match in a live section and project.
        /// Company users get only matches whose project belongs to the PrinoRexStaffCompanyUUID
        /// company.
        /// </summary>
        public IEnumerable<Sensor> GetAllActiveSensorsByMac(string mac, Project project = null)
        {
            var sensors = new List<Sensor>();
            if (project != null)
            {
                if (project.IsDeleted || project.IsArchived)
                {
                    return null;
                }
                IEnumerable<Section> sections = project.Sections?.Where(section => section.IsDeleted == false);
                if (sections == null || !sections.Any())
                {
                    return null;
                }

                foreach (var section in sections)
                {
                    // Within a project, the MAC match ignores case, so "AA:BB" and "aa:bb" count
                    // as the same sensor.
                    var newSensors = section.Sensors.Where(sensor => sensor.IsDeleted == false && sensor.MacAddress.Equals(mac, StringComparison.OrdinalIgnoreCase));
                    sensors.AddRange(newSensors);
                }

                return sensors.OrderByDescending(section => section.CreatedAt);
            }

            // Without a project, all non-deleted sensors with the MAC are read through the
            // repository. Each is then kept only if its section and project are still present and
            // not deleted. Archived projects are not excluded on this path.
            IEnumerable<Sensor> activeSensors = _sensorDAO.Get(sensor => sensor.IsDeleted == false && sensor.MacAddress.Equals(mac, StringComparison.OrdinalIgnoreCase));
            if (activeSensors == null || !activeSensors.Any())
            {
                return null;
            }

            foreach (var s in activeSensors)
            {
                Section section = s.Section;
                Project prj = section?.Project;
                if (section != null && section.IsDeleted == false && prj != null && prj.IsDeleted == false)
                {
                    // The current account is read inside the loop, once for each sensor whose
                    // section and project are live.
                    Account user = Account.Current;

                    if (user.IsAnonymous || user.CompanyUUID == null)
                    {
                        sensors.Add(s);
                    }
                    else
                    {
                        if (prj.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase))
                        {
                            sensors.Add(s);
                        }
                    }
                }
            }

            return sensors;
        }

        /// <summary>
        /// Returns null when no non-deleted sensor uses the mix. Otherwise it returns the sensors
        /// whose section and project are present and not deleted, which can be an empty list.
        /// Archived projects are kept.
        /// </summary>
        public IEnumerable<Sensor> GetAllActiveSensorsUsingMix(ConcreteMix mix)
        {
            IEnumerable<Sensor> allRelatedSensors = _sensorDAO.Get(sensor => sensor.IsDeleted == false && sensor.Mix == mix);
            if (allRelatedSensors == null || !allRelatedSensors.Any())
            {
                return null;
            }

            IList<Sensor> activeSensors = new List<Sensor>();
            foreach (var sensor in allRelatedSensors)
            {
                Section section = sensor.Section;
                Project project = section?.Project;
                if (section != null && section.IsDeleted == false && project != null && project.IsDeleted == false)
                {
                    activeSensors.Add(sensor);
                }
            }

            return activeSensors.AsEnumerable();
        }

        /// <summary>
        /// Same filtering as GetAllActiveSensorsUsingMix, matched on the Threshold link instead.
        /// </summary>
        public IEnumerable<Sensor> GetAllActiveSensorsUsingThreshold(ParameterThreshold threshold)
        {
            IEnumerable<Sensor> allRelatedSensors = _sensorDAO.Get(sensor => sensor.IsDeleted == false && sensor.Threshold == threshold);
            if (allRelatedSensors == null || !allRelatedSensors.Any())
            {
                return null;
            }

            IList<Sensor> activeSensors = new List<Sensor>();
            foreach (var sensor in allRelatedSensors)
            {
                Section section = sensor.Section;
                Project project = section?.Project;
                if (section != null && section.IsDeleted == false && project != null && project.IsDeleted == false)
                {
                    activeSensors.Add(sensor);
                }
            }

            return activeSensors.AsEnumerable();
        }

        /// <summary>
        /// Checks only the sensor's own deleted flag. Sensors in deleted or archived sections or
        /// projects stay in this result.
        /// </summary>
        public IQueryable<Sensor> GetAllActiveSensorsResult()
        {
            return _sensorDAO.GetQueryResult(sensor => sensor.IsDeleted == false,
                query => query.OrderByDescending(sensor => sensor.CreatedAt));
        }

        /// <summary>
        /// Returns null if the project is unknown, deleted or archived. It also returns null when
        /// the project is not among the current user's active projects, because the sensors come
        /// from GetAllActiveSensors and are then filtered by project UUID. AsQueryable wraps an
        /// in-memory list, not a live Realm query.
        /// </summary>
        public IQueryable<Sensor> GetActiveSensorsResultByProjectUUID(string projectUUID)
        {
            Project project = GetProjectByUUID(projectUUID);

            if (project == null || project.IsDeleted || project.IsArchived)
            {
                return null;
            }

            var activeSensors = GetAllActiveSensors()?.Where(sensor => sensor.Section?.Project?.UUID == projectUUID);

            if (activeSensors == null || !activeSensors.Any())
            {
                return null;
            }

            return activeSensors.AsQueryable();
        }

        /// <summary>
        /// Returns null for an unknown section UUID, otherwise its non-deleted sensors, newest
        /// first. The section's own deleted state is not checked.
        /// </summary>
        public IEnumerable<Sensor> GetSensorsBySectionUUID(string sectionUUID)
        {
            Section section = this._sectionDAO.FindByUUID(sectionUUID);
            if (section == null)
            {
                return null;
            }

            IList<Sensor> sensors = section.Sensors;
            if (sensors == null)
            {
                return null;
            }

            IEnumerable<Sensor> activeSensors = sensors.Where(sensor => sensor.IsDeleted == false);
            if (activeSensors == null)
            {
                return null;
            }

            return activeSensors.OrderByDescending(sensor => sensor.CreatedAt);
        }

        /// <summary>
        /// Same result as the UUID overload, for a section object the caller already holds.
        /// </summary>
        public IEnumerable<Sensor> GetSensorsBySection(Section sectionInDB)
        {
            if (sectionInDB == null)
            {
                return null;
            }

            IList<Sensor> sensors = sectionInDB.Sensors;
            if (sensors == null)
            {
                return null;
            }

            IEnumerable<Sensor> activeSensors = sensors.Where(sensor => sensor.IsDeleted == false);
            if (activeSensors == null)
            {
                return null;
            }

            return activeSensors.OrderByDescending(sensor => sensor.CreatedAt);
        }

        /// <summary>
        /// Update(sensor, false) opens the write before the link is set. With commit false,
        /// EditedAt is not stamped and the write stays open.
        /// </summary>
        public bool LinkThresholdToSensor(ParameterThreshold threshold, Sensor sensor, bool commit = true)
        {
            Update(sensor, false);
            sensor.Threshold = threshold;

            if (commit)
            {
                sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }

            return true;
        }

        /// <summary>
        /// Same flow as LinkThresholdToSensor, for the Mix link.
        /// </summary>
        public bool LinkConcreteMixToSensor(ConcreteMix mix, Sensor sensor, bool commit = true)
        {
            Update(sensor, false);
            sensor.Mix = mix;

            if (commit)
            {
                sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }

            return true;
        }
        #endregion

        #region IMAGE
        /// <summary>
        /// Returns every stored image, with no filter.
        /// </summary>
        public IEnumerable<LocalImage> GetAllImages()
        {
            return _imageDAO.Get();
        }

        public bool Delete(LocalImage image)
        {
            return _imageDAO.Delete(image);
        }

        #endregion

        #region THRESHOLD

        /// <summary>
        /// Unlike Add(Project), the threshold's company is always replaced with the user's company,
        /// or an empty string when there is none. A company already set on the threshold is not
        /// kept.
        /// </summary>
        public bool Add(ParameterThreshold threshold, bool commit = true, Account user = null)
        {
            if (user == null)
            {
                user = Account.Current;
            }
            threshold.CompanyUUID = user?.CompanyUUID ?? string.Empty;
            _thresholdDAO.StartTransaction(ref _transaction);

            return _thresholdDAO.Add(threshold, commit);
        }

        /// <summary>
        /// The incoming entity's CompanyUUID is overwritten with the current user's company, or an
        /// empty string, before anything is copied onto the stored threshold.
        /// </summary>
        public bool Update(ParameterThreshold entity, ParameterThreshold dbEntity)
        {
            Account user = Account.Current;
            entity.CompanyUUID = user?.CompanyUUID ?? string.Empty;
            Update(dbEntity, false);
            try
            {
                VersusTool<ParameterThreshold, ParameterThreshold>.CopyPrimitiveFields(entity, dbEntity);
                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        public bool Update(ParameterThreshold threshold, bool commit = true)
        {
            _thresholdDAO.StartTransaction(ref _transaction);
            return _thresholdDAO.Update(threshold, commit);
        }

        public bool MarkDeleted(ParameterThreshold threshold, bool commit = true)
        {
            return _thresholdDAO.MarkDeleted(threshold, commit);
        }

        public ParameterThreshold GetThresholdByUUID(string uuid)
        {
            return _thresholdDAO.FindByUUID(uuid);
        }

        /// <summary>
        /// Anonymous users and users without a company see thresholds with no company or from the
        /// staff company. Company users see only their own company's thresholds. Both lists are
        /// non-deleted and newest first.
        /// </summary>
        public IEnumerable<ParameterThreshold> GetActiveThresholds()
        {
            Account user = Account.Current;

            if (user.IsAnonymous || user.CompanyUUID == null)
            {
                return _thresholdDAO.Get(threshold => threshold.IsDeleted == false
                              && (string.IsNullOrEmpty(threshold.CompanyUUID) || threshold.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                             query => query.OrderByDescending(threshold => threshold.CreatedAt));
            }

            return _thresholdDAO.Get(threshold => threshold.IsDeleted == false
                           && threshold.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                          query => query.OrderByDescending(threshold => threshold.CreatedAt));
        }

        /// <summary>
        /// Same filters as GetActiveThresholds, returned as a Realm query result.
        /// </summary>
        public IQueryable<ParameterThreshold> GetActiveThresholdsResult()
        {
            Account user = Account.Current;


            if (user.IsAnonymous || user.CompanyUUID == null)
            {
                return _thresholdDAO.GetQueryResult(threshold => threshold.IsDeleted == false
                    && (string.IsNullOrEmpty(threshold.CompanyUUID) || threshold.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                    query => query.OrderByDescending(threshold => threshold.CreatedAt));
            }
            return _thresholdDAO.GetQueryResult(threshold => threshold.IsDeleted == false
                            && threshold.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                    query => query.OrderByDescending(threshold => threshold.CreatedAt));
        }

        /// <summary>
        /// Same filters as GetActiveThresholdsResult, further limited to thresholds with
        /// IsGradientThresholdSelected. The query result is exposed as a plain sequence.
        /// </summary>
        public IEnumerable<ParameterThreshold> GetActiveGradientThresholdsResult()
        {
            Account user = Account.Current;

            if (user.IsAnonymous || user.CompanyUUID == null)
            {
                return _thresholdDAO.GetQueryResult(threshold => threshold.IsDeleted == false
                    && (string.IsNullOrEmpty(threshold.CompanyUUID) || threshold.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase))
                    && threshold.IsGradientThresholdSelected,
                    query => query.OrderByDescending(threshold => threshold.CreatedAt));
            }
            return _thresholdDAO.GetQueryResult(threshold => threshold.IsDeleted == false
                            && threshold.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase)
                            && threshold.IsGradientThresholdSelected,
                    query => query.OrderByDescending(threshold => threshold.CreatedAt));
        }

        /// <summary>
        /// A null user counts as anonymous. The company branch drops only demo thresholds, so
        /// deleted ones of that company are included.
        /// </summary>
        public IEnumerable<ParameterThreshold> GetSyncThresholds(Account user = null)
        {
            if (user == null || user.IsAnonymous || user.CompanyUUID == null)
            {
                return _thresholdDAO.Get(threshold => threshold.IsDeleted == false && threshold.IsDemo == false
                    && (string.IsNullOrEmpty(threshold.CompanyUUID) || threshold.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                    query => query.OrderByDescending(threshold => threshold.CreatedAt));
            }

            return _thresholdDAO.Get(threshold => threshold.IsDemo == false && threshold.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                    query => query.OrderByDescending(threshold => threshold.CreatedAt));
        }
        #endregion

        #region CONCRETE MIX

        /// <summary>
        /// Adding the mix to plant.Mixes links it to the plant. The method returns false after
        /// a caught error.
        /// </summary>
        public bool AddMixToPlant(ConcreteMix mix, Plant plant, bool commit = true)
        {
            // Opens the write through the plant's Update before the mix is added. With commit
            // false, the mix gets no timestamps and the write stays open.
            Update(plant, false);

            try
            {
                _mixDAO.Add(mix, false);
                plant.Mixes.Add(mix);

                if (commit)
                {
                    var createdAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    mix.CreatedAt = createdAt;
                    mix.EditedAt = createdAt;
                    return CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                Core.Utility.Logger.Debug(ex);
                CancelTransaction();
                return false;
            }

            return true;
        }

        /// <summary>
        /// A company already set on the mix is kept. Otherwise the user's CompanyUUID is copied as
        /// it is, without the empty-string fallback used by Add(Project).
        /// </summary>
        public bool Add(ConcreteMix mix, bool commit = true, Account user = null)
        {
            if (user == null)
            {
                user = Account.Current;
            }

            mix.CompanyUUID = string.IsNullOrEmpty(mix.CompanyUUID) ? user.CompanyUUID : mix.CompanyUUID;

            _mixDAO.StartTransaction(ref _transaction);

            return _mixDAO.Add(mix, commit);
        }

        public bool Update(ConcreteMix entity, ConcreteMix dbEntity)
        {
            // Same flow as the other two-argument Update overloads: open the write, copy primitive
            // fields, stamp EditedAt, commit, roll back on an exception.
            Update(dbEntity, false);
            try
            {
                VersusTool<ConcreteMix, ConcreteMix>.CopyPrimitiveFields(entity, dbEntity);
                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        public bool Update(ConcreteMix mix, bool commit = true)
        {
            _mixDAO.StartTransaction(ref _transaction);
            return _mixDAO.Update(mix, commit);
        }

        public bool MarkDeleted(ConcreteMix mix, bool commit = true)
        {
            return _mixDAO.MarkDeleted(mix, commit);
        }

        public ConcreteMix GetMixByUUID(string uuid)
        {
            return _mixDAO.FindByUUID(uuid);
        }

        /// <summary>
        /// Returns every mix in the repository, deleted ones included.
        /// </summary>
        public IEnumerable<ConcreteMix> GetAllMixes()
        {
            return _mixDAO.All;
        }

        /// <summary>
        /// Anonymous users and users without a company go through Get. Company users get a Realm
        /// query result. Both are returned as sequences ordered newest first.
        /// </summary>
        public IEnumerable<ConcreteMix> GetActiveMixes()
        {
            Account user = Account.Current;

            if (user.IsAnonymous || user.CompanyUUID == null)
            {
                return _mixDAO.Get(mix => mix.IsDeleted == false && (string.IsNullOrEmpty(mix.CompanyUUID) || mix.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                    query => query.OrderByDescending(mix => mix.CreatedAt));
            }

            return _mixDAO.GetQueryResult(mix => mix.IsDeleted == false
                && mix.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                query => query.OrderByDescending(mix => mix.CreatedAt));
        }

        /// <summary>
        /// Company users get only mixes with IsActive set. Anonymous users or those with no company
        /// get all non-deleted mixes with no company or from the PrinoRexStaffCompanyUUID company.
        /// </summary>
        public IQueryable<ConcreteMix> GetActiveMixesResult()
        {
            Account user = Account.Current;

            if (user.IsAnonymous || user.CompanyUUID == null)
            {
                return _mixDAO.GetQueryResult(mix => mix.IsDeleted == false && (string.IsNullOrEmpty(mix.CompanyUUID) || mix.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                    query => query.OrderByDescending(mix => mix.CreatedAt));
            }
            return _mixDAO.GetQueryResult(mix => mix.IsDeleted == false && mix.IsActive == true
                            && mix.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                    query => query.OrderByDescending(mix => mix.CreatedAt));
        }
        /// <summary>
        /// A null user counts as anonymous. The company branch drops only demo mixes, so deleted
        /// mixes of that company are included.
        /// </summary>
        public IEnumerable<ConcreteMix> GetSyncMixes(Account user = null)
        {
            if (user == null || user.IsAnonymous || user.CompanyUUID == null)
            {
                return _mixDAO.Get(mix => mix.IsDeleted == false && mix.IsDemo == false
                    && (string.IsNullOrEmpty(mix.CompanyUUID) || mix.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                    query => query.OrderByDescending(mix => mix.CreatedAt));
            }
            return _mixDAO.Get(mix => mix.IsDemo == false && mix.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                    query => query.OrderByDescending(mix => mix.CreatedAt));
        }
        #endregion

        #region GRADIENT

        public bool Add(Gradient gradient, bool commit = true, Account user = null)
        {
            if (user == null)
            {
                user = Account.Current;
            }
            // The gradient's company is always replaced with the user's company, or an empty
            // string, as in Add(ParameterThreshold).
            gradient.CompanyUUID = user?.CompanyUUID ?? string.Empty;

            _gradientDAO.StartTransaction(ref _transaction);

            return _gradientDAO.Add(gradient, commit);
        }

        public bool Update(Gradient gradient, bool commit = true)
        {
            _gradientDAO.StartTransaction(ref _transaction);
            return _gradientDAO.Update(gradient, commit);
        }

        public bool MarkDeleted(Gradient gradient, bool commit = true)
        {
            return _gradientDAO.MarkDeleted(gradient, commit);
        }

        /// <summary>
        /// Uses the same company rules as the threshold and mix queries, over non-deleted
        /// gradients, newest first.
        /// </summary>
        public IQueryable<Gradient> GetActiveGradientsResult()
        {
            Account user = Account.Current;

            if (user.IsAnonymous || user.CompanyUUID == null)
            {
                return _gradientDAO.GetQueryResult(gradient => gradient.IsDeleted == false && (string.IsNullOrEmpty(gradient.CompanyUUID) || gradient.CompanyUUID.Equals(PrinoRexStaffCompanyUUID, StringComparison.OrdinalIgnoreCase)),
                    query => query.OrderByDescending(gradient => gradient.CreatedAt));
            }
            return _gradientDAO.GetQueryResult(gradient => gradient.IsDeleted == false
                            && gradient.CompanyUUID.Equals(user.CompanyUUID, StringComparison.OrdinalIgnoreCase),
                    query => query.OrderByDescending(gradient => gradient.CreatedAt));
        }
        #endregion

        #region PRODUCER

        /// <summary>
        /// Producers are stored without any company assignment.
        /// </summary>
        public bool Add(Producer entity, bool commit = true)
        {
            _producerDAO.StartTransaction(ref _transaction);
            return _producerDAO.Add(entity, commit);
        }

        public bool Update(Producer entity, Producer dbEntity)
        {
            Update(dbEntity, false);
            try
            {
                VersusTool<Producer, Producer>.CopyPrimitiveFields(entity, dbEntity);
                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        public bool Update(Producer entity, bool commit = true)
        {
            _producerDAO.StartTransaction(ref _transaction);
            return _producerDAO.Update(entity, commit);
        }

        public Producer GetProducerByUUID(string uuid)
        {
            return _producerDAO.FindByUUID(uuid);
        }

        /// <summary>
        /// Lists non-deleted producers, newest first. The result variant below sorts by Name
        /// instead.
        /// </summary>
        public IEnumerable<Producer> GetActiveProducers()
        {
            return this._producerDAO.Get(producer => producer.IsDeleted == false,
                query => query.OrderByDescending(producer => producer.CreatedAt));
        }

        public IQueryable<Producer> GetActiveProducersResult()
        {
            return this._producerDAO
                .GetQueryResult(producer => producer.IsDeleted == false,
                query => query.OrderBy(producer => producer.Name));
        }
        #endregion

        #region PLANT

        /// <summary>
        /// Adding the plant to producer.Plants links it to the producer. Timestamps are set only
        /// when commit is true, and the method returns false after a caught error.
        /// </summary>
        public bool AddPlantToProducer(Plant plant, Producer producer, bool commit = true)
        {
            // Opens the write through the producer's Update before the plant is added and linked.
            Update(producer, false);

            try
            {
                _plantDAO.Add(plant, false);
                producer.Plants.Add(plant);

                if (commit)
                {
                    var createdAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    plant.CreatedAt = createdAt;
                    plant.EditedAt = createdAt;
                    return CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                Core.Utility.Logger.Debug(ex);
                CancelTransaction();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Plants are stored without any company assignment.
        /// </summary>
        public bool Add(Plant entity, bool commit = true)
        {
            _plantDAO.StartTransaction(ref _transaction);
            return _plantDAO.Add(entity, commit);
        }

        public bool Update(Plant entity, Plant dbEntity)
        {
            Update(dbEntity, false);
            try
            {
                VersusTool<Plant, Plant>.CopyPrimitiveFields(entity, dbEntity);
                dbEntity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return CommitTransaction();
            }
            catch
            {
                CancelTransaction();
                return false;
            }
        }

        public bool Update(Plant entity, bool commit = true)
        {
            _plantDAO.StartTransaction(ref _transaction);
            return _plantDAO.Update(entity, commit);
        }

        /// <summary>
        /// Builds one OR predicate from the UUID set, each UUID compared case-insensitively.
        /// Example: {"a", "b"} keeps plants whose UUID equals "a" or "b" in any case. A null or
        /// empty set returns every plant, deleted ones included. The predicate is compiled and run
        /// in memory over the fetched plants.
        /// </summary>
        public IEnumerable<Plant> GetPlants(HashSet<string> selectedPlantUUIDList)
        {
            IEnumerable<Plant> activePlants = _plantDAO.Get();
            System.Linq.Expressions.Expression<Func<Plant, bool>> plantExpression = null;
            if (selectedPlantUUIDList != null && selectedPlantUUIDList.Any())
            {
                foreach (var plantUUID in selectedPlantUUIDList)
                {
                    // Each lambda captures the foreach variable. Since C# 5 that variable is new
                    // on every iteration, so each OR term keeps its own UUID.
                    var orExpression = (System.Linq.Expressions.Expression<Func<Plant, bool>>)(p => p.UUID.Equals(plantUUID, StringComparison.OrdinalIgnoreCase));

                    plantExpression = plantExpression == null ? orExpression : plantExpression.Or(orExpression);
                }
            }

            if (plantExpression != null)
            {
                return activePlants
                   .Where(plantExpression.Compile())
                   .OrderByDescending(plant => plant.CreatedAt);
            }
            else
            {
                return activePlants
                   .OrderByDescending(plant => plant.CreatedAt);
            }
        }

        /// <summary>
        /// Same UUID filtering as GetPlants, but starts from non-deleted plants only. The result is
        /// sorted newest first both in the query and again after the filter.
        /// </summary>
        public IEnumerable<Plant> GetActivePlants(HashSet<string> selectedPlantUUIDList = null)
        {
            var activePlants = _plantDAO.Get(plant => plant.IsDeleted == false,
                query => query.OrderByDescending(plant => plant.CreatedAt));

            System.Linq.Expressions.Expression<Func<Plant, bool>> plantExpression = null;
            if (selectedPlantUUIDList != null && selectedPlantUUIDList.Any())
            {
                foreach (var plantUUID in selectedPlantUUIDList)
                {
                    var orExpression = (System.Linq.Expressions.Expression<Func<Plant, bool>>)(p => p.UUID.Equals(plantUUID, StringComparison.OrdinalIgnoreCase));

                    plantExpression = plantExpression == null ? orExpression : plantExpression.Or(orExpression);
                }
            }

            if (plantExpression != null)
            {
                return activePlants
                   .Where(plantExpression.Compile())
                   .OrderByDescending(plant => plant.CreatedAt);
            }
            else
            {
                return activePlants
                   .OrderByDescending(plant => plant.CreatedAt);
            }
        }

        /// <summary>
        /// Lists non-deleted plants as a Realm query result, newest first.
        /// </summary>
        public IQueryable<Plant> GetActivePlantsResult()
        {
            return _plantDAO.GetQueryResult(plant => plant.IsDeleted == false,
                query => query.OrderByDescending(plant => plant.CreatedAt));
        }

        public Plant GetPlantByUUID(string plantUUID)
        {
            return _plantDAO.FindByUUID(plantUUID);
        }

        #endregion

        #region APPROVED PRODUCER MIX

        /// <summary>
        /// Gets the instance of ApprovedProducerMix belongs to the given company uuid.
        /// </summary>
        /// <param name="companyUuid">The company uuid.</param>
        public ApprovedProducerMix GetApprovedProducerMix(string companyUuid)
        {
            // FindByCompanyUuid exists only on the concrete repository, so the field is cast to
            // it. Both constructor branches store that type, so the cast succeeds.
            return ((ImpApprovedMixRepository)_approvedMixDAO).FindByCompanyUuid(companyUuid);
        }

        /// <summary>
        /// Adds an instance of ApprovedProducerMix to datastore. This is only valid for cloud connection.
        /// </summary>
        /// <param name="entity">The instance of ApprovedProducerMix to be added.</param>
        /// <param name="commit">Whether auto commits this operation.</param>
        public bool Add(ApprovedProducerMix entity, bool commit = true)
        {
            // With commit false the write stays open for the caller to close.
            _approvedMixDAO.StartTransaction(ref _transaction);
            return _approvedMixDAO.Add(entity, commit);
        }

        #endregion

        /// <summary>
        /// Each as-cast gives null for a Realm-backed repository, so this does nothing outside
        /// mockup mode. In mockup mode it clears the project, section, sensor, threshold, mix,
        /// image and gradient mock repositories.
        /// </summary>
        public void CleanMockDB()
        {
            // Currently we cleanup db when login page is created
            // This is performed an one-time job
            (_projectDAO as ImpProjectMockRepository)?.CleanDB();
            (_sectionDAO as ImpSectionMockRepository)?.CleanDB();
            (_sensorDAO as ImpSensorMockRepository)?.CleanDB();
            (_thresholdDAO as ImpParameterThresholdMockRepository)?.CleanDB();
            (_mixDAO as ImpConcreteMixMockRepository)?.CleanDB();
            (_imageDAO as ImpLocalImageMockRepository)?.CleanDB();

            (_gradientDAO as ImpGradientMockRepository)?.CleanDB();
        }

        public void CreateDommyDataAsync()
        {
        }
    }
}
