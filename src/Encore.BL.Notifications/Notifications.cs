/*
 * Reads, filters, merges, generates and deletes patient, physician and company notifications on
 * top of a notification data-access layer. Patient reads pass through to the data access and tag
 * each note with a display flag chosen by its type. ProcessNotificationsWithAccessLevels drops
 * notes that the carrier's access level may not see, and the MergePatientNotifications overloads
 * fold notes into one entry per patient with combined flags, sorted greatest first. Generation
 * turns a NotificationEvent bit set into notifications through a generator factory plus an
 * optional health pass, loads patient settings lazily from a list computed after the generators
 * exist, and inserts the batch. MarkAsAcknowledged deletes each priority patient's notifications
 * inside one DAL transaction and re-queues HL7 prescription interactions when the company's
 * settings allow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.BL.Notifications.NotificationGeneration;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;
using Encore.BL.Infrastructure;
using Encore.BL.Interface.Prescription;
using Encore.DAL.Interface;
using Encore.BL.Interface.Notification;
using Encore.Logger;
using Encore.DI;
using Encore.Utilities;
using Obtedex.HL7.HL7Encore.DAL.Interface;
using Obtedex.HL7.HL7Encore.DataContainers;
using Encore.SqlServer.Contract;
using Encore.Validation;

namespace Encore.BL.Notifications
{
    public class Notifications : INotifications
    {
        private INotificationDataAccess NotificationDataAccess { get; set; }

        private IPatientTherapyDataFacade PatientTherapyDataFacade { get; set; }

        private IAppConfigFacade AppConfigFacade { get; set; }

        /// <summary>
        /// Fills a caller-supplied list with health notifications for a download window; it is used
        /// only by the private GenerateHealthNotifications.
        /// </summary>
        private IHealthNotifications HealthNotifications { get; set; }

        /// <summary>
        /// Turns the bits of a NotificationEvent into INotificationGenerator instances; it is used
        /// only by the private GenerateNotifications iterator.
        /// </summary>
        private IByNotificationReasonsNotificationGeneratorsFactory ByNotificationReasonsNotificationGeneratorsFactory { get; set; }

        /// <summary>
        /// Used when nothing is injected: the data access is resolved from the DI container by the
        /// name "NotificationDataAccess" and cast, the two facades come from their static
        /// factories, and the other two collaborators are created directly. A container entry of
        /// another type fails the cast with InvalidCastException.
        /// </summary>
        public Notifications()
            : this(
                (INotificationDataAccess)DIContext.GetObject("NotificationDataAccess"),
                Encore.BL.PatientTherapyDataFacade.Factory(),
                Encore.BL.AppConfigFacade.Factory(),
                new HealthNotifications(),
                new ByNotificationReasonsNotificationGeneratorsFactory())
        { }

        public Notifications(
            INotificationDataAccess notificationDataAccess,
            IPatientTherapyDataFacade patientTherapyDataFacade,
            IAppConfigFacade appConfigFacade,
            IHealthNotifications healthNotifications,
            IByNotificationReasonsNotificationGeneratorsFactory byNotificationReasonsNotificationGeneratorsFactory)
        {
            // Every dependency is checked before any is stored, so a null argument stops
            // construction before any field is assigned.
            ArgumentValidator.CheckForNullReference(notificationDataAccess, "notificationDataAccess");
            ArgumentValidator.CheckForNullReference(patientTherapyDataFacade, "patientTherapyDataFacade");
            ArgumentValidator.CheckForNullReference(appConfigFacade, "appConfigFacade");
            ArgumentValidator.CheckForNullReference(healthNotifications, "healthNotifications");
            ArgumentValidator.CheckForNullReference(byNotificationReasonsNotificationGeneratorsFactory, "byNotificationReasonsNotificationGeneratorsFactory");

            NotificationDataAccess = notificationDataAccess;
            PatientTherapyDataFacade = patientTherapyDataFacade;
            AppConfigFacade = appConfigFacade;
            HealthNotifications = healthNotifications;
            ByNotificationReasonsNotificationGeneratorsFactory = byNotificationReasonsNotificationGeneratorsFactory;
        }

        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientId, NotificationCategory notificationCategory)
        {
            // The notes come back without access-level filtering; only display flags are added
            // here. A caller that must respect access levels passes the result through
            // ProcessNotificationsWithAccessLevels.
            IList<AccessLevelCarrier<PatientNotification>> notes = NotificationDataAccess.GetNotificationsByPatient(patientId, notificationCategory);

            foreach (AccessLevelCarrier<PatientNotification> alc in notes)
            {
                PatientNotification dc = alc.Carried;
                // SetPatientNotificationFlag only ever sets a flag to true, so any flag already
                // true on the note stays set.
                SetPatientNotificationFlag(dc);
            }

            return notes;
        }

        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(
            int patientId,
            NotificationCategory notificationCategory,
            int page,
            int resultsPerPage,
            string orderBy,
            string sortOrder,
            out int pageCount)
        {
            // Paging, ordering and pageCount all come from the data access; flags are then set
            // only on the notes of the requested page.
            IList<AccessLevelCarrier<PatientNotification>> notes = NotificationDataAccess.GetNotificationsByPatient(patientId, notificationCategory, page, resultsPerPage, orderBy, sortOrder, out pageCount);

            foreach (AccessLevelCarrier<PatientNotification> alc in notes)
            {
                PatientNotification dc = alc.Carried;
                SetPatientNotificationFlag(dc);
            }

            return notes;
        }

        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByUser(string username, NotificationCategory notificationCategory, PatientSearchType sType)
        {
            // An empty username is rejected before the query runs.
            ArgumentValidation.CheckForEmptyString(username, "username");
            return NotificationDataAccess.GetNotificationsByUser(username, notificationCategory, sType);
        }

        public IList<PriorityItem> GetPriorityItemsByUser(string username, NotificationCategory notificationCategory, PatientSearchType patientGroup)
        {
            ArgumentValidation.CheckForEmptyString(username, "username");
            return NotificationDataAccess.GetPriorityItemsByUser(username, notificationCategory, patientGroup);
        }

        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationCountsByUser(
            string username,
            PatientSearchType sType,
            NotificationCategory notificationCategory,
            int page,
            int resultsPerPage,
            string orderBy,
            string sortOrder,
            out int pageCount)
        {
            return NotificationDataAccess.GetNotificationCountsByUser(
                username,
                sType,
                notificationCategory,
                page,
                resultsPerPage,
                orderBy,
                sortOrder,
                out pageCount);
        }

        public void DeleteNotifications(IList<int> ids)
        {
            NotificationDataAccess.DeleteNotifications(ids);
        }

        public void AcknowledgeNotifications(IList<int> ids)
        {
            // The current thread principal must be an EncorePrincipal whose Identity is an
            // EncoreIdentity. For any other principal the as-cast yields null, which throws
            // NullReferenceException at the first id, and a different identity type makes the
            // direct cast throw InvalidCastException. With an empty id list neither is touched.
            var principal = Thread.CurrentPrincipal as EncorePrincipal;

            foreach (int id in ids)
            {
                // Each id is acknowledged in its own data-access call, in list order, under the
                // current user's name and company.
                NotificationDataAccess.AcknowledgeNotification(
                    principal.Identity.Name,
                    ((EncoreIdentity)principal.Identity).CompanyId,
                    id);
            }
        }

        public void DeleteNotificationsByPatient(int patientId, NotificationCategory notificationCategory)
        {
            // Only notes that pass the access-level filter are deleted, unlike in
            // MarkAsAcknowledged. A note whose access level is None or unrecognized makes the
            // filter throw NotSupportedException before anything is deleted.
            IList<AccessLevelCarrier<PatientNotification>> notes = NotificationDataAccess.GetNotificationsByPatient(patientId, notificationCategory);
            IList<AccessLevelCarrier<PatientNotification>> processedNotes = ProcessNotificationsWithAccessLevels(notes);
            IList<int> ids = new List<int>();

            foreach (AccessLevelCarrier<PatientNotification> note in processedNotes)
            {
                ids.Add(note.Carried.ID);
            }

            // All surviving ids go to the data access in one call, which can be an empty list.
            DeleteNotifications(ids);
        }

        public void GenerateNotifications(
            int companyId,
            int patientId,
            NotificationEvent notificationReasons,
            string data,
            TransportTypes transportType)
        {
            // Passing null for both download dates means the health pass produces nothing on this
            // path, because GenerateHealthNotifications needs both dates; only the factory-built
            // generators contribute.
            GenerateNotifications(
                companyId,
                patientId,
                notificationReasons,
                data,
                null, // downloadStart
                null, // downloadEnd
                transportType);
        }

        public void GenerateNotificationsList(int companyId, int patientId, List<NotificationData> listNotificationData)
        {
            // A patientId of zero or less leaves patient null; otherwise a bare Patient is built
            // with only its associated person's Id set.
            Patient patient = null;

            if (patientId > 0)
            {
                patient = new Patient(new Person());

                patient.AssociatedPerson.Id = patientId;
            }

            List<Notification> notifications = new List<Notification>();

            // One Patient instance is shared by every entry, and each entry runs with null
            // download dates, so this method produces no health notifications. All results are
            // collected first and inserted in one batch. Exceptions are not caught here, unlike in
            // the seven-argument overload, so they reach the caller before the insert runs.
            foreach (NotificationData nDc in listNotificationData)
            {
                notifications.AddRange(
                    GenerateNotifications(nDc.NotificationReasons, patient, companyId, nDc.Data, null, null)
                        .ToList());
            }

            InsertNotifications(notifications, companyId);
        }

        public void GenerateNotifications(
            int companyId,
            int patientId,
            NotificationEvent notificationReasons,
            string data,
            DateTime? downloadStart,
            DateTime? downloadEnd,
            TransportTypes transportType)
        {
            // Any exception from building, generating or inserting is logged and swallowed, so
            // callers see no failure. Because ToList enumerates the iterator inside the try,
            // generator errors are caught as well as insert errors.
            try
            {
                Patient patient = null;

                if (patientId > 0)
                {
                    patient = new Patient(new Person());

                    patient.AssociatedPerson.Id = patientId;
                }

                // Example: a patientId of 0 gives a null patient, and the health pass then yields
                // nothing even when both dates are set, because it requires a patient.
                List<Notification> notifications = GenerateNotifications(notificationReasons, patient, companyId, data, downloadStart, downloadEnd).ToList();

                InsertNotifications(notifications, companyId);
            }
            catch (System.Exception ex)
            {
                Log.LogError("Notifications::GenerateNotifications - Exception Caught", ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// This is a lazy iterator: nothing in the body runs until the caller enumerates it, and
        /// each enumeration runs it again and builds new generators. Health notifications, when
        /// requested, are yielded before the generators' notifications, and null results from
        /// either source are skipped.
        /// </summary>
        private IEnumerable<Notification> GenerateNotifications(
            NotificationEvent notificationReasons,
            Patient patient,
            int companyId,
            string data,
            DateTime? downloadStart,
            DateTime? downloadEnd)
        {
            // The settings loader below captures this variable, and it is filled in only after the
            // generators exist. The loader therefore reads whatever value the variable holds when
            // the lambda is invoked, not the null it holds now.
            IEnumerable<SettingDefinition> requiredSettings = null;

            // The facade calls and the read of patient.PatientID sit inside lambdas handed to
            // Encore.Utilities.Lazy. They happen when a lambda is invoked rather than at this
            // line, so a null patient does no harm until then.
            ISource<IEntitySettings> patientSettingsSource = new Encore.Utilities.Lazy<IEntitySettings>(
                () => AppConfigFacade.GetEntitySettingsInEffectForPatient(requiredSettings, patient.PatientID));
            ISource<PatientCompliance> patientComplianceSource = new Encore.Utilities.Lazy<PatientCompliance>(
                () => PatientTherapyDataFacade.GetPatientCompliance(patient.PatientID));

            // The health bit is tested and then cleared, so the factory sees only the other
            // reasons. Example: for reasons A | GenerateHealthNotifications,
            // shouldGenerateHealthNotifications is true and only A is passed to Create.
            bool shouldGenerateHealthNotifications = (notificationReasons & NotificationEvent.GenerateHealthNotifications) != default(NotificationEvent);
            notificationReasons &= ~NotificationEvent.GenerateHealthNotifications;

            // ToArray builds the generator list once, so GetRequiredPatientSettings and the later
            // loop see the same instances.
            IList<INotificationGenerator> notificationGenerators = ByNotificationReasonsNotificationGeneratorsFactory.Create(
                notificationReasons,
                patient,
                patientSettingsSource,
                patientComplianceSource,
                new Encore.Utilities.Lazy<bool>(() => false),
                companyId,
                data).ToArray();

            // This must run before the settings are loaded through the health pass or the
            // generators, because the settings loader reads this variable when invoked.
            requiredSettings = GetRequiredPatientSettings(shouldGenerateHealthNotifications, notificationGenerators);

            if (shouldGenerateHealthNotifications)
            {
                // This is reached only during enumeration and after requiredSettings is set, so
                // the health pass loads settings with the full list.
                foreach (Notification healthNotification in GenerateHealthNotifications(patient, companyId, downloadStart, downloadEnd, patientSettingsSource))
                {
                    if (healthNotification != null)
                    {
                        yield return healthNotification;
                    }
                }
            }

            // Each generator is asked once, in factory order, and a generator that returns null
            // adds nothing.
            foreach (INotificationGenerator notificationGenerator in notificationGenerators)
            {
                Notification notification = notificationGenerator.GenerateNotification();

                if (notification != null)
                {
                    yield return notification;
                }
            }
        }

        private IEnumerable<SettingDefinition> GetRequiredPatientSettings(
            bool shouldGenerateHealthNotifications,
            IEnumerable<INotificationGenerator> notificationGenerators)
        {
            // A HashSet ensures that a setting needed by several generators is requested once.
            // When health notifications are wanted, every defined setting is requested and the
            // generators' own lists are not consulted. Otherwise only generators implementing
            // IRequiresPatientEntitySettings contribute, and if none does the set stays empty.
            HashSet<SettingDefinition> requiredSettings = new HashSet<SettingDefinition>();

            if (shouldGenerateHealthNotifications)
            {
                foreach (SettingDefinition settingDefinition in EntitySettingDefinitions.GetAllSettingDefinitions())
                {
                    requiredSettings.Add(settingDefinition);
                }
            }
            else
            {
                foreach (var notificationGenerator in notificationGenerators)
                {
                    var requiresSettings = notificationGenerator as IRequiresPatientEntitySettings;

                    if (requiresSettings != null)
                    {
                        foreach (SettingDefinition settingDefinition in requiresSettings.RequiredSettings)
                        {
                            requiredSettings.Add(settingDefinition);
                        }
                    }
                }
            }

            return requiredSettings;
        }

        private IEnumerable<Notification> GenerateHealthNotifications(
            Patient patient,
            int companyId,
            DateTime? downloadStart,
            DateTime? downloadEnd,
            ISource<IEntitySettings> patientSettingsSource)
        {
            // A patient and both download dates are required. If any is missing, no health
            // notifications are produced and this path never loads the settings source.
            // GetValueOrDefault below therefore returns the real dates.
            if ((patient != null) && downloadStart.HasValue && downloadEnd.HasValue)
            {
                IEntitySettings patientSettingsInEffect = patientSettingsSource.Load();

                List<Notification> healthNotifications = new List<Notification>();

                // The collaborator fills the list passed in, and the whole list is returned; the
                // caller drops any nulls in it.
                HealthNotifications.GenerateHealthNotifications(
                    companyId,
                    patient,
                    patientSettingsInEffect,
                    downloadStart.GetValueOrDefault(),
                    downloadEnd.GetValueOrDefault(),
                    healthNotifications);

                return healthNotifications;
            }

            return Enumerable.Empty<Notification>();
        }

        /// <summary>
        /// Notifications are filtered based on the access level the user has with the patient.
        /// </summary>
        public IList<AccessLevelCarrier<PatientNotification>> ProcessNotificationsWithAccessLevels(IList<AccessLevelCarrier<PatientNotification>> notesWAccessLevels)
        {
            // The result is a new list in input order. DefaultAccess keeps Message and
            // PatientMessage notes, PrescriptionAccess and PrescriptionFull keep only
            // PatientMessage notes, and FullMgmtAccess keeps every note. Example: a Malfunction
            // note kept under FullMgmtAccess is dropped under DefaultAccess.
            IList<AccessLevelCarrier<PatientNotification>> notes = new List<AccessLevelCarrier<PatientNotification>>();

            foreach (AccessLevelCarrier<PatientNotification> carrier in notesWAccessLevels)
            {
                AccessLevelTypes al = carrier.AccessLevel;

                switch (al)
                {
                    case AccessLevelTypes.DefaultAccess:
                        FilterNotificationDefaultAccess(notes, carrier);
                        break;

                    case AccessLevelTypes.PrescriptionAccess:
                        FilterNotificationPrescriptionAndNotes(notes, carrier);
                        break;

                    case AccessLevelTypes.FullMgmtAccess:
                        FilterNotificationFullMgmt(notes, carrier);
                        break;

                    case AccessLevelTypes.PrescriptionFull:
                        FilterNotificationPrescriptionFull(notes, carrier);
                        break;

                    // A None or unknown access level aborts the whole call with
                    // NotSupportedException, and the notes already filtered are discarded with it.
                    case AccessLevelTypes.None:
                    default:
                        var explanation = String.Format("Notifications: unsupported access level{0}", al.ToString());
                        throw new NotSupportedException(explanation);
                }
            }

            return notes;
        }

        /// <summary>
        /// Merges the patient notifications
        /// </summary>
        /// <param name="notes">List of notifications</param>
        /// <returns>List of patient notifications</returns>
        public IList<AccessLevelCarrier<PatientNotification>> MergePatientNotifications(IList<AccessLevelCarrier<PatientNotification>> notes)
        {
            // The dictionary is keyed by the patient's person Id, so dc.Patient and its
            // AssociatedPerson must be non-null for every note. The first carrier seen for a
            // patient is kept together with its access level; later ones only contribute flags and
            // a later DateCreated.
            var patientCompressed = new Dictionary<Int32, AccessLevelCarrier<PatientNotification>>();

            foreach (AccessLevelCarrier<PatientNotification> alc in notes)
            {
                PatientNotification dc = alc.Carried;
                // The flag is set before the lookup, so the first note's own flag is already on
                // the master and each later note's flag is ready to merge.
                SetPatientNotificationFlag(dc);

                if (patientCompressed.ContainsKey(dc.Patient.AssociatedPerson.Id))
                {
                    MergePatientNotificationFlags(patientCompressed[dc.Patient.AssociatedPerson.Id].Carried, dc);
                }
                else
                {
                    // The kept note's ID is replaced by the patient's person Id. Example: notes
                    // 101 (Malfunction) and 102 (InsufficientUsage) for patient 7 become one note
                    // with ID 7 and both DeviceFlag and UsageFlag set.
                    dc.ID = dc.Patient.AssociatedPerson.Id;
                    patientCompressed.Add(dc.ID, alc);
                }
            }

            // Dictionary order is not relied on, because InsertSort then orders the merged notes
            // greatest first by the element type's CompareTo.
            IList<AccessLevelCarrier<PatientNotification>> compressedNotes = new List<AccessLevelCarrier<PatientNotification>>(patientCompressed.Values);
            InsertSort(compressedNotes);

            return compressedNotes;
        }

        /// <summary>
        /// Filters the patient notifications based on the Full Mgmt Access Level
        /// </summary>
        /// <param name="notes">A List containing notification objects</param>
        /// <param name="carrier">Carrier containing the notification object</param>
        private static void FilterNotificationFullMgmt(IList<AccessLevelCarrier<PatientNotification>> notes, AccessLevelCarrier<PatientNotification> carrier)
        {
            PatientNotification dc = carrier.Carried;

            // Both branches add the carrier, so every notification type is kept at this access
            // level.
            switch (dc.Type)
            {
                case NotificationType.Message:
                case NotificationType.PatientMessage:
                    notes.Add(carrier);
                    break;

                default:
                    notes.Add(carrier);
                    break;
            }
        }

        /// <summary>
        /// Filters the patient notifications based on the Default Access Level
        /// </summary>
        /// <param name="notes">A List containing notification objects</param>
        /// <param name="carrier">Carrier containing the notification object</param>
        private static void FilterNotificationDefaultAccess(IList<AccessLevelCarrier<PatientNotification>> notes, AccessLevelCarrier<PatientNotification> carrier)
        {
            PatientNotification dc = carrier.Carried;

            // Only the two message types survive default access; device, usage, health and all
            // other notes are dropped.
            switch (dc.Type)
            {
                case NotificationType.Message:
                case NotificationType.PatientMessage:
                    notes.Add(carrier);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Filters the patient notifications based on the Prescription Full Access Level
        /// </summary>
        /// <param name="notes">A List containing notification objects</param>
        /// <param name="carrier">Carrier containing the notification object</param>
        private static void FilterNotificationPrescriptionFull(IList<AccessLevelCarrier<PatientNotification>> notes, AccessLevelCarrier<PatientNotification> carrier)
        {
            PatientNotification dc = carrier.Carried;
            NotificationType notificationType = dc.Type;

            // Only PatientMessage notes are kept; Message notes and every other type are dropped
            // at this access level.
            switch (notificationType)
            {
                case NotificationType.PatientMessage:
                    notes.Add(carrier);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Filters the patient notifications based on the Prescription/Note user access level.
        /// </summary>
        /// <param name="notes">the filtered list.</param>
        /// <param name="carrier">dc, accessLevel Carrier.</param>
        private static void FilterNotificationPrescriptionAndNotes(IList<AccessLevelCarrier<PatientNotification>> notes, AccessLevelCarrier<PatientNotification> carrier)
        {
            PatientNotification dc = carrier.Carried;

            NotificationType notificationType = dc.Type;

            // This follows the same rule as the Prescription Full filter: only PatientMessage
            // notes are kept.
            switch (notificationType)
            {
                case NotificationType.PatientMessage:
                    notes.Add(carrier);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Insertion sort for getting the IList in descending order
        /// O(n) is the complexity if the list is already sorted.
        /// O(n^2) will be the complexity if the list is reverse sorted.
        /// </summary>
        /// <param name="list">The Ilist which needs to be sorted</param>
        private static void InsertSort<T>(IList<T> list) where T : IComparable<T>
        {
            // Elements that compare smaller than key shift one slot right, so larger elements end
            // up first. Equal elements are not shifted, so they keep their relative order.
            // Example: [1, 3, 2] becomes [3, 1, 2] after i = 1 and then [3, 2, 1] after i = 2. An
            // empty or single-element list is left unchanged.
            for (int i = 1; i < list.Count; i++)
            {
                T key = list[i];
                int j;
                for (j = i - 1; j >= 0 && list[j].CompareTo(key) < 0; j--)
                {
                    list[j + 1] = list[j];
                }

                list[j + 1] = key;
            }
        }

        /// <summary>
        /// Sets which type of notifications it is - used for the patient search results page flags
        /// </summary>
        /// <param name="pn">Patient notification</param>
        private static void SetPatientNotificationFlag(PatientNotification pn)
        {
            // At most one flag is set per call and none is ever cleared. Types not listed here,
            // such as OrderedPrescription, leave every flag unchanged.
            switch (pn.Type)
            {
                case NotificationType.NotAwakened:
                case NotificationType.Inactive:
                case NotificationType.UseNotGreaterThanTolerance:
                case NotificationType.Malfunction:
                case NotificationType.LowMenMinuteVentilation:
                case NotificationType.ReturnedUnit:
                case NotificationType.UnusedEquipment:
                case NotificationType.RMANotes:
                case NotificationType.InsufficientUsage30Day:
                    pn.DeviceFlag = true;
                    break;

                case NotificationType.InsufficientUsage:
                case NotificationType.InsufficientUsageResolved:
                    pn.UsageFlag = true;
                    break;

                case NotificationType.Message:
                case NotificationType.PatientMessage:
                    pn.MessageFlag = true;
                    break;

                case NotificationType.IllogicalData:
                case NotificationType.MiscellaneousData:
                case NotificationType.UnusualMaskSeal:
                case NotificationType.UnusualLeak:
                case NotificationType.HighCheyneStokes:
                case NotificationType.TherapyPressureAt95:
                case NotificationType.PressureChange:
                case NotificationType.HighHypopnea:
                case NotificationType.HighAHI:
                case NotificationType.LargeLeak:
                case NotificationType.HighCentralApnea:
                case NotificationType.HighObstructiveApnea:
                case NotificationType.HighPeriodicBreathing:
                case NotificationType.HighRespiratoryRate:
                case NotificationType.LowTidalVolume:
                case NotificationType.HighSnoring:
                    pn.HealthFlag = true;
                    break;

                case NotificationType.NewPrescription:
                    pn.PrescriptionFlag = true;
                    break;

                case NotificationType.QuestionnaireScored1:
                case NotificationType.QuestionnaireScored2:
                case NotificationType.QuestionnaireScored3:
                case NotificationType.QuestionnaireSupplemental1:
                    pn.QuestionnaireFlag = true;
                    break;

                case NotificationType.CMSComplianceAchieved:
                    pn.CMSComplianceAchievedFlag = true;
                    break;

                case NotificationType.OximetryDataAvailable:
                    pn.OximetryDataAvailableFlag = true;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Merges the flags(indicators) from the second notification to the master so that
        /// the end users see all notification icons.
        /// </summary>
        /// <param name="master">to be retained</param>
        /// <param name="second">to be merged</param>
        private static void MergePatientNotificationFlags(PatientNotification master, PatientNotification second)
        {
            // hasMergedFlag stops the chain after the first flag found on second, checked in the
            // order Device, Usage, Health, Message, Prescription, Questionnaire, CMS compliance,
            // Oximetry. Master's existing flags are never cleared. When second's flags come only
            // from SetPatientNotificationFlag, it has at most one flag, and that flag is copied.
            // Example: a second note with both HealthFlag and MessageFlag copies only HealthFlag.
            bool hasMergedFlag = false;

            if (second.DeviceFlag)
            {
                master.DeviceFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.UsageFlag)
            {
                master.UsageFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.HealthFlag)
            {
                master.HealthFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.MessageFlag)
            {
                master.MessageFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.PrescriptionFlag)
            {
                master.PrescriptionFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.QuestionnaireFlag)
            {
                master.QuestionnaireFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.CMSComplianceAchievedFlag)
            {
                master.CMSComplianceAchievedFlag = true;
                hasMergedFlag = true;
            }

            if (!hasMergedFlag && second.OximetryDataAvailableFlag)
            {
                master.OximetryDataAvailableFlag = true;
            }

            // Separately from the flags, master keeps the later creation date, so the merged entry
            // shows the newest notification time.
            if (second.DateCreated > master.DateCreated)
            {
                master.DateCreated = second.DateCreated;
            }
        }

        /// <summary>
        /// Get all modem notifications based on searching patameters
        /// </summary>
        /// <param name="username">The user id.</param>
        /// <param name="companyID">The company id.</param>
        /// <param name="pageNumber">The page we need to view.</param>
        /// <param name="pageSize">The page size to display.</param>
        /// <param name="searchType">search type</param>
        /// <param name="searchValue">search value object</param>
        /// <param name="dateSearchOperator">date search operator</param>
        /// <param name="sortOrder">Sorting order</param>
        /// <param name="sortColumn">Sorting field name</param>
        /// <param name="totalNumberOfRecords">total number of records</param>
        /// <returns> return the list of modem notifications</returns>
        public IList<CompanyNotification> GetModemNotificationsForCompanyByUser(string username, int companyID, int pageNumber, int pageSize, ModemNotificationSearchType searchType, object searchValue, FilterFunction dateSearchOperator, SortOrder sortOrder, ModemNotificationsSortColumn sortColumn, out int totalNumberOfRecords)
        {
            // Paging, filtering and sorting happen entirely in the data access, which also reports
            // the total record count.
            return NotificationDataAccess.GetModemNotificationsForCompanyByUser(username, companyID, pageNumber, pageSize, searchType, searchValue, dateSearchOperator, sortOrder, sortColumn, out totalNumberOfRecords);
        }

        public void InsertNotfication(PatientNotification patientNotification)
        {
            NotificationDataAccess.InsertNotification(patientNotification);
        }

        public void InsertNotfication(PhysicianNotification physicianNotification)
        {
            NotificationDataAccess.InsertNotification(physicianNotification);
        }

        public void InsertNotfication(CompanyNotification companyNotification)
        {
            NotificationDataAccess.InsertNotification(companyNotification);
        }

        /// <summary>
        /// Generates CompanyNotification
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <param name="notificationReason">NotificationReason</param>
        /// <param name="notificationType">NotificationType</param>
        public void GenerateEDIRelatedNotifications(int companyId, NotificationEvent notificationReason, NotificationType notificationType)
        {
            // No generator is involved: one company notification is built from the given type and
            // reason and inserted at once.
            CompanyNotification companyNotification = new CompanyNotification(companyId, notificationType, notificationReason);
            NotificationDataAccess.InsertNotification(companyNotification);
        }

        public void GenerateQuestionnaireNotification(PatientNotification patientNotification)
        {
            // The note is stored as supplied, with no flags set and no generator run.
            NotificationDataAccess.InsertNotification(patientNotification);
        }

        /// <summary>
        /// Merges the patient notifications
        /// </summary>
        /// <param name="notes">List of notifications</param>
        /// <returns>List of patient notifications</returns>
        public IList<PatientNotification> MergePatientNotifications(IList<PatientNotification> notes)
        {
            // This is the same merge as the carrier overload, applied to bare notes. It is keyed
            // by the patient's person Id, keeps the first note per patient with that Id as its ID,
            // and lets later notes add only flags and a later date.
            var patientCompressed = new Dictionary<Int32, PatientNotification>();

            foreach (PatientNotification pn in notes)
            {
                SetPatientNotificationFlag(pn);

                if (patientCompressed.ContainsKey(pn.Patient.AssociatedPerson.Id))
                {
                    // Condense notifications into one patient notification with flags
                    MergePatientNotificationFlags(patientCompressed[pn.Patient.AssociatedPerson.Id], pn);
                }
                else
                {
                    // There is no PatientNotification for the patient, set the id and add it to the dictionary
                    pn.ID = pn.Patient.AssociatedPerson.Id;
                    patientCompressed.Add(pn.ID, pn);
                }
            }

            IList<PatientNotification> compressedNotes = new List<PatientNotification>(patientCompressed.Values);
            // The merged notes are sorted greatest first by PatientNotification's CompareTo.
            InsertSort(compressedNotes);

            return compressedNotes;
        }

        public void MarkAsAcknowledged(IList<PriorityItem> priorityItems)
        {
            var list = new List<int>();
            IList<AccessLevelCarrier<PatientNotification>> pNotes = null;

            // The HL7 data access is resolved from the DI container on each call rather than
            // injected.
            IHL7DataAccess hl7DataAccess = (IHL7DataAccess)DIContext.GetObject("HL7DataAccess");

            // Without an EncoreIdentity the default HL7Settings object is used. Prescriptions are
            // then re-queued only if that default has both HL7Enabled and PollForPrescriptions
            // set.
            EncoreIdentity encoreIdentity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            HL7Settings settings = new HL7Settings();

            if (encoreIdentity != null)
            {
                settings = hl7DataAccess.GetHL7Settings(encoreIdentity.CompanyId);
            }

            // The reads, prescription updates and final delete sit between BeginTransaction and
            // CommitTransaction. Any exception triggers a rollback and is rethrown unchanged.
            IDALTransaction tran = (IDALTransaction)DIContext.GetObject("DALTransaction");

            try
            {
                tran.BeginTransaction();

                foreach (var pi in priorityItems)
                {
                    // Notes are fetched without access-level filtering, so every patient-category
                    // notification of each priority patient is deleted, unlike in
                    // DeleteNotificationsByPatient. A patient listed twice has its ids collected
                    // twice.
                    pNotes = GetNotificationsByPatient(pi.Patient.PatientID, NotificationCategory.Patient);
                    if (pNotes != null)
                    {
                        foreach (AccessLevelCarrier<PatientNotification> pNote in pNotes)
                        {
                            list.Add(pNote.Carried.ID);

                            // This runs once per OrderedPrescription note when both HL7 settings
                            // are on, so several such notes for one patient repeat the re-queue.
                            if (pNote.Carried.Type == NotificationType.OrderedPrescription && settings.HL7Enabled && settings.PollForPrescriptions)
                            {
                                MarkCurrentPrescriptionAsPending(pi.Patient.PatientID);
                            }
                        }
                    }
                }

                // All ids are deleted in one call after every patient has been processed, so a
                // failure earlier in the loop means the delete is never reached.
                DeleteNotifications(list);

                tran.CommitTransaction();
            }
            catch (System.Exception)
            {
                tran.RollbackTransaction();
                throw;
            }
        }

        private void MarkCurrentPrescriptionAsPending(int patientID)
        {
            // Both collaborators come from the DI container by name. The Rx object must derive
            // from BusinessLogicObject<DeviceRxData>, or the casts below throw
            // InvalidCastException.
            IHL7DataAccess hl7DataAccess = (IHL7DataAccess)DIContext.GetObject("HL7DataAccess");
            IDeviceRxBO deviceRxBO = (IDeviceRxBO)DIContext.GetObject("DeviceRxBO");
            deviceRxBO.LoadByPatientID(patientID);
            // Pending prescription interactions for the patient are cleared first, and then the
            // current Rx's interaction is marked pending if its id is positive. With an
            // InteractionID of zero or less, nothing is marked.
            hl7DataAccess.DeletePendingPrescriptionInteractions(patientID);
            if (((BusinessLogicObject<DeviceRxData>)deviceRxBO).Data.InteractionID > 0)
            {
                hl7DataAccess.MarkInteractionAsPending(((BusinessLogicObject<DeviceRxData>)deviceRxBO).Data.InteractionID);
            }
        }

        public void SetCMSAchievedNotificationRequiredFlag(int patientId)
        {
            NotificationDataAccess.SetCMSAchievedNotificationRequiredFlag(patientId);
        }

        private void InsertNotifications(IEnumerable<Notification> notifications, int companyID)
        {
            // All generated notifications go to the data access in one call with the company id;
            // an empty sequence is passed through unchanged.
            NotificationDataAccess.InsertNotifications(notifications, companyID);
        }
    }
}
