using Encore.BL.DataParsing;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.Logger;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Encore.BL.Notifications
{
    /// <summary>
    /// Functionality for generating Health Notifications
    /// </summary>
    public class HealthNotifications : IHealthNotifications
    {
        /// <summary>
        /// Generates health notifications for the given patient. The found notifications will be added to the given list.
        /// </summary>
        /// <param name="patient">patient to generate health notifications for</param>
        /// <param name="patientSettings">the patient settings</param>
        /// <param name="downloadStart">the start date of the download that needs to get examined for health notifications - only dates starting at this date may trigger notifications</param>
        /// <param name="downloadEnd">the end date of the download that needs to get examined for health notifications - only dates up to and including this date may trigger notifications</param>
        /// <param name="notifications">list to which any found notifications get added</param>
        public void GenerateHealthNotifications(int companyId, Patient patient, IEntitySettings patientSettings, DateTime downloadStart, DateTime downloadEnd, List<Notification> notifications)
        {
            try
            {
                // A non-positive person id ends the method with no notifications and no data
                // fetched.
                int patientId = patient.AssociatedPerson.Id;
                if ( patientId <= 0 )
                {
                    return;
                }

                // Find all enabled notification flags
                EntitySettings enabledNotificationFlags = patientSettings.GetSettingsWithAnyOfTheseDescriptors( EntitySettingDescriptor.HealthNotifications );
                // Only enabled, Alert-tagged flags are evaluated. Window sizes and thresholds are
                // looked up in the wider HealthNotifications set.
                EntitySettings alertNotificationFlags = enabledNotificationFlags.GetSettingsWithAnyOfTheseDescriptors( EntitySettingDescriptor.Alert );
                EntitySettings enabledAlertNotifications = new EntitySettings( alertNotificationFlags.Where( setting => setting.GetValue<bool>() ) );
                if ( enabledAlertNotifications.Count == 0 )
                {
                    return;
                }

                // Determine the min(across all flag settings) size of the window size and the max of the window sizes. 
                // min to get data from DAL, max to determine how far back down the notification trail we have to go.
                int minWindowSize = 0;
                int maxWindowSize = 0;
                // enabledAlertNotifications is non-empty here, so the Min and Max inside have
                // values to work on.
                FindMinAndMaxTimeWindowSizes( enabledAlertNotifications, enabledNotificationFlags, out minWindowSize, out maxWindowSize );
                if ( minWindowSize <= 0 || maxWindowSize <= 0 )
                {
                    throw new EncoreNetException( "GenerateHealthNotifications: max or min window of 0 size" );
                }


                // Get all data into local collection for examination
                SortedList<DateTime, HealthStats> allData = SummarizedTherapyDataRetriever.GetHealthStatsForDownload( patientId, downloadStart, downloadEnd, maxWindowSize - 1 );

                if ( allData == null || allData.Count == 0 )
                {
                    return;
                }


                // The span counts both ends. For example, keys from day 1 to day 90 give 89 + 1 =
                // 90 days, which is accepted; day 1 to day 91 throws.
                if ( (allData.Keys[allData.Keys.Count - 1] - allData.Keys[0]) + TimeSpan.FromDays( 1 ) > TimeSpan.FromDays( 90 ) )
                {
                    throw new EncoreNetException( "GenerateHealthNotifications: more than " + ( 90.ToString() ) + "days returned from DAL for examination" );
                }


                // Special handling for the LargeLeakNotificationUnits setting. This setting is needed to evaluate the average leak notification,  
                // but it alters average leak in a way that is not neatly or correctly captured in the information put into the data container
                // and so needs to be taken into account separately in the ComputeThresholdStatisticForTheWindow function.              
                LargeLeakNotificationUnits leakUnits = (LargeLeakNotificationUnits)patientSettings.GetSettingByDefinition( EntitySettingDefinitions.NotificationFlagLeakUnits ).GetValue<short>();


                // for each day of data starting with the last day, evaluate all notification flags        
                DateTime lastDayOfData = allData.Keys[allData.Keys.Count - 1];
                // Walks backwards one day at a time. It ends when every flag has fired or a stop
                // condition below is hit.
                while ( enabledAlertNotifications.Count > 0 )
                {
                    // keep a list for all notification flags that have been triggered, so that those can be removed from the 
                    // total flag list, because further notifications would be redundant
                    EntitySettings flagsTriggered = new EntitySettings();


                    // measure all notification flags for this lastDayOfData date
                    foreach ( EntitySetting notificationFlag in enabledAlertNotifications )
                    {
                        EntitySetting windowSizeSetting = MapFlagSettingToWindowSizeSetting( notificationFlag, enabledNotificationFlags );

                        if ( windowSizeSetting == null )
                        {
                            throw new EncoreNetException( "could not find window size setting" );
                        }

                        int actualWindowSize = windowSizeSetting.GetValue<int>();
                        if ( actualWindowSize <= 0 )
                        {
                            throw new EncoreNetException( "GenerateHealthNotifications: window of 0 size" );
                        }


                        // first day of the window based on the current last day in question and the window size associated with the notification flag being considered
                        DateTime firstDayOfDataForWindow = lastDayOfData -  (TimeSpan.FromDays( actualWindowSize ) - TimeSpan.FromDays( 1 ) );

                        int daysWithUsage = 0;
                        SortedList<DateTime, HealthStats> windowData = FindDataDaysInWindow( allData, firstDayOfDataForWindow, lastDayOfData, notificationFlag );


                        // find daysWithUsage and associated health stats to use for evaluating this notification for the entiree window

                        // Don't evaluate flag if at leatht half of the days within the window have no usage.
                        if ( windowData.Count >= ( ( actualWindowSize + 1 ) / 2 ) )
                        {
                            float totalUsage = 0;
                            float calculatedStatistic = ComputeStatisticForTheWindow( windowData, notificationFlag, leakUnits, out totalUsage, out daysWithUsage );


                            // check if notification threshold has been met
                            if ( NotificationConditionMet( calculatedStatistic, notificationFlag, enabledNotificationFlags ) )
                            {
                                notifications.Add( GenerateNotification( calculatedStatistic, notificationFlag, firstDayOfDataForWindow, lastDayOfData, patient, leakUnits, totalUsage, daysWithUsage ) );
                                // A triggered flag is dropped after this pass, so each flag fires
                                // at most once per call, for the latest window that meets its
                                // condition.
                                flagsTriggered.Add( notificationFlag );
                            }
                        }
                    }


                    // remove the flags
                    foreach ( EntitySetting notificationFlag in flagsTriggered )
                    {
                        // Removal waits until after the foreach so the collection being enumerated
                        // is not changed mid-loop.
                        enabledAlertNotifications.Remove( notificationFlag );
                    }

                    // move to beginning of window
                    lastDayOfData -= TimeSpan.FromDays( 1 );

                    // stop when first day of data has been hit or if one is about to hit the download start state
                    if ( lastDayOfData < downloadStart || lastDayOfData - ( TimeSpan.FromDays( minWindowSize ) ) + TimeSpan.FromDays( 1 ) < allData.Keys[0] )
                    {
                        break;
                    }
                }
            }
            catch ( System.Exception ex )
            {
                // Any exception, including those thrown above, is logged and swallowed.
                // Notifications already added to the list stay there.
                Log.LogError( "GenerateHealthNotifications: exception caught", ex, MethodBase.GetCurrentMethod().DeclaringType );
            }
        }

        /// <summary>
        /// Returns null for flag ids not listed here, and both callers throw on null. ElementAt(0)
        /// throws if allSettings has no setting of the mapped definition.
        /// </summary>
        private static EntitySetting MapFlagSettingToWindowSizeSetting( EntitySetting flagSetting, EntitySettings allSettings )
        {
            EntitySetting rv = null;

            EntitySettingDefinitionId id = flagSetting.Definition.Id;
            switch ( id )
            {
                case EntitySettingDefinitionId.NotificationFlagAHIThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysAHI ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagAHITrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInAHI ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagLeakThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysLeak ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAIThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysClearAirwayApneaIndex ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAITrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInClearAirwayApnea ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysPeriodicBreathing ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBTrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInPeriodicBreathing ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysTriggeredBreaths ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsTrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInTriggeredBreaths ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysExcessivePressure ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysRespiratoryRate ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRTrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInRespiratoryRate ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysTidalVolume ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVTrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInTidalVolume ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVThreshold:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysMinuteVent ).ElementAt( 0 );
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVTrend:
                    rv = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.BaseDaysChangeInMinuteVent ).ElementAt( 0 );
                    break;
            }


            return rv;
        }


        /// <summary>
        /// Unlisted flags keep BaseStatistic, which GenerateNotification rejects.
        /// </summary>
        private static NotificationType MapFlagSettingToNotificationType( EntitySetting notificationFlag )
        {
            NotificationType rv = NotificationType.BaseStatistic;

            switch ( notificationFlag.Definition.Id )
            {
                case EntitySettingDefinitionId.NotificationFlagAHIThreshold:
                    rv = NotificationType.MedianAHI;
                    break;
                case EntitySettingDefinitionId.NotificationFlagAHITrend:
                    rv = NotificationType.AHITrend;
                    break;
                case EntitySettingDefinitionId.NotificationFlagLeakThreshold:
                    rv = NotificationType.AverageLeak;
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAIThreshold:
                    rv = NotificationType.AverageClearAirwayApneaIndex;
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAITrend:
                    rv = NotificationType.ClearAirwayApneaIndexTrend;
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBThreshold:
                    rv = NotificationType.AveragePeriodicBreathingPct;
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBTrend:
                    rv = NotificationType.PeriodicBreathingTrend;
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsThreshold:
                    rv = NotificationType.TriggeredBreathsThreshold;
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsTrend:
                    rv = NotificationType.TriggeredBreathsTrend;
                    break;
                case EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold:
                    rv = NotificationType.ExcessivePressure;
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRThreshold:
                    rv = NotificationType.MedianRRThreshold;
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRTrend:
                    rv = NotificationType.RRTrend;
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVThreshold:
                    rv = NotificationType.AverageTVThreshold;
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVTrend:
                    rv = NotificationType.TVTrend;
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVThreshold:
                    rv = NotificationType.AverageMVThreshold;
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVTrend:
                    rv = NotificationType.MVTrend;
                    break;
            }


            return rv;
        }



        /// <summary>
        /// Throws if any enabled flag has no window size setting. Min and Max throw on an empty
        /// input.
        /// </summary>
        private static void FindMinAndMaxTimeWindowSizes( EntitySettings enabledNotificationSettings, EntitySettings allSettings, out int minWindowSize, out int maxWindowSize )
        {
            EntitySettings allWindowSizeSettings = new EntitySettings();
            foreach ( EntitySetting flagSetting in enabledNotificationSettings )
            {
                EntitySetting windowSizeSetting = MapFlagSettingToWindowSizeSetting( flagSetting, allSettings );

                if ( windowSizeSetting == null )
                {
                    throw new EncoreNetException( "FindMinAndMaxTimeWindowSizes: could not find window size setting" );
                }

                allWindowSizeSettings.Add( windowSizeSetting );
            }

            minWindowSize = allWindowSizeSettings.Min( entitySetting => entitySetting.GetValue<int>() );
            maxWindowSize = allWindowSizeSettings.Max( entitySetting => entitySetting.GetValue<int>() );
        }


        /// <summary>
        /// Unlisted flags return -1, so FindDataDaysInWindow never includes days for them.
        /// </summary>
        private static float GetNotificationStat( EntitySetting flagSetting, HealthStats healthStats )
        {
            float rv = -1;

            EntitySettingDefinitionId id = flagSetting.Definition.Id;
            switch ( id )
            {
                case EntitySettingDefinitionId.NotificationFlagAHIThreshold:
                case EntitySettingDefinitionId.NotificationFlagAHITrend:
                    rv = healthStats.getAHI();
                    break;
                case EntitySettingDefinitionId.NotificationFlagLeakThreshold:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysLeak );
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAIThreshold:
                case EntitySettingDefinitionId.NotificationFlagCAAITrend:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysClearAirwayApneaIndexCount );
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBThreshold:
                case EntitySettingDefinitionId.NotificationFlagPBTrend:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysPeriodicBreathingCount );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsThreshold:
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsTrend:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysNumberOfTriggeredBreaths );
                    break;
                case EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.ExcessivePressure );
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRThreshold:
                case EntitySettingDefinitionId.NotificationFlagRRTrend:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysMedianRR );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVThreshold:
                case EntitySettingDefinitionId.NotificationFlagTVTrend:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysAverageTV );
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVThreshold:
                case EntitySettingDefinitionId.NotificationFlagMVTrend:
                    rv = healthStats.GetStatistic( HealthNotificationStatistics.BaseDaysAverageMV );
                    break;
            }


            return rv;
        }


        /// <summary>
        /// Only days present in allData count. A day must have at least 7200 seconds (two hours) of
        /// usage and a non-negative statistic for this flag.
        /// </summary>
        private static SortedList<DateTime, HealthStats> FindDataDaysInWindow( SortedList<DateTime, HealthStats> allData, DateTime firstDay, DateTime lastDay, EntitySetting notificationFlag )
        {
            SortedList<DateTime, HealthStats> rv = new SortedList<DateTime, HealthStats>();
            HealthStats found = null;

            for ( DateTime indexDay = firstDay; indexDay <= lastDay; indexDay += TimeSpan.FromDays( 1 ) )
            {
                if ( allData.TryGetValue( indexDay, out found ) )
                {
                    // no usage is no data for PAP
                    if ( found.GetStatistic( HealthNotificationStatistics.UsageAsSeconds ) >= 7200 )
                    {
                        // when trending (by amount and by percentage)
                        if ( GetNotificationStat( notificationFlag, found ) >= 0 )
                        {
                            rv.Add( indexDay, found );
                        }
                    }
                }
            }


            return rv;
        }


        /// <summary>
        /// The flag's definition decides the calculation. A flag tagged neither threshold nor
        /// trending throws.
        /// </summary>
        private static float ComputeStatisticForTheWindow( SortedList<DateTime, HealthStats> windowData, EntitySetting notificationFlag, LargeLeakNotificationUnits leakUnits, out float totalUsage, out int daysWithUsage )
        {
            float rv = -1;

            // if notification flag is a threshold notification type, then compute its average over the window days
            if ( notificationFlag.Definition.HasDescriptors( EntitySettingDescriptor.HealthNotificationThreshold ) )
            {
                rv = ComputeThresholdStatisticForTheWindow( windowData, notificationFlag, leakUnits, out totalUsage, out daysWithUsage );
            }
            // if flag notification is a trending notification, then compute that statistic based on the window days
            else if ( notificationFlag.Definition.HasDescriptors( EntitySettingDescriptor.HealthNotificationTrending ) )
            {
                rv = ComputeTrendStatisticForTheWindow( windowData, notificationFlag, out totalUsage, out daysWithUsage );
            }
            else
            {
                throw new EncoreNetException( "ComputeStatisticForTheWindow: invalid notification setting" );
            }


            return rv;
        }


        private static float ComputeThresholdStatisticForTheWindow( SortedList<DateTime, HealthStats> windowData, EntitySetting notificationFlag, LargeLeakNotificationUnits leakUnits, out float totalUsage, out int daysWithUsage )
        {
            // PB, excessive pressure and leak are plain sums. Every other threshold statistic is
            // weighted by that day's usage.
            bool weightByUsage = ( notificationFlag.Definition.Id != EntitySettingDefinitionId.NotificationFlagPBThreshold
                                   && notificationFlag.Definition.Id != EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold
                                   && notificationFlag.Definition.Id != EntitySettingDefinitionId.NotificationFlagLeakThreshold );
            float accumulatedStat = 0;
            totalUsage = 0;
            daysWithUsage = 0;

            foreach ( HealthStats found in windowData.Values )
            {
                float thisDaysUsage = found.GetStatistic( HealthNotificationStatistics.UsageAsSeconds );

                // Window days always have usage here. A day whose statistic is exactly 0 adds to
                // totalUsage and daysWithUsage but nothing to the sum, which lowers the average.
                if ( thisDaysUsage > 0 )
                {
                    daysWithUsage++;
                    totalUsage += thisDaysUsage;

                    float thisDaysStat = GetNotificationStat( notificationFlag, found );
                    if ( thisDaysStat > 0 )
                    {
                        accumulatedStat += ( thisDaysStat * ( weightByUsage ? thisDaysUsage : 1 ) );
                    }
                }
            }


            float rv = -1;
            if ( totalUsage > 0 )
            {
                switch ( notificationFlag.Definition.Id )
                {
                    // Note special handling required for these notifications, unlike other notifications that use thresholds
                    // For these notifications, we calculate the amount to check against threshold as follows:
                    // Using (total accumulateStat) / (total usage) [all in seconds]
                    // * 100 to get percentage
                    case EntitySettingDefinitionId.NotificationFlagPBThreshold:
                    case EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold:
                        // For example, 1800 accumulated over 36000 seconds of usage gives 1800 /
                        // 36000 * 100 = 5.
                        rv = accumulatedStat / totalUsage * 100;
                        break;

                    // Average leak calculation is utilized for all the leak computation types and is dependent on 
                    // the patient global setting of LeakUnits used for notification pruposes only
                    //   A05 is 0. And this is already handled because unless otherwise specified, leak is calculated with
                    //   (total accumulated leak (ie accumulateStat)) / (days with usage) / 60
                    //   A09 is 1. In this case, unlike the regular leak computation, large leak caculation is utilized. 
                    //   A09 leak calculation only returns leak surpluses over therapy pressure so the regular leak calculation is not
                    //   suitable for this scenario.
                    //   A09 calculation: (total accumulated leak (ie accumulateStat / (total usage) [in seconds] * 100
                    //     *Note that * 100 conversion is used instead of * 60, as accumulated leak needs to calaclulated as a percent of total therapy usage time
                    case EntitySettingDefinitionId.NotificationFlagLeakThreshold:
                        if ( leakUnits == LargeLeakNotificationUnits.AsLeakRateInLPerMin )
                        {
                            // Same percent-of-usage form as PB. For example, 3600 accumulated over
                            // 72000 seconds gives 5.
                            rv = accumulatedStat / totalUsage * 100;
                        }
                        else
                        {
                            // For example, 7200 accumulated over 2 days with usage gives 7200 / 2
                            // / 60 = 60.
                            rv = accumulatedStat / daysWithUsage / 60;
                        }

                        break;

                    default:
                        // Usage-weighted mean. For example, stat 10 over 3600 s plus stat 20 over
                        // 7200 s gives (36000 + 144000) / 10800 ≈ 16.7.
                        rv = accumulatedStat / totalUsage;
                        break;
                }
            }


            return rv;
        }


        private static float ComputeTrendStatisticForTheWindow( SortedList<DateTime, HealthStats> windowData, EntitySetting notificationFlag, out float totalUsage, out int daysWithUsage )
        {
            List<double> dayList = new List<double>();
            List<double> valueList = new List<double>();
            DateTime firstDay = DateTime.MinValue;
            totalUsage = 0;
            daysWithUsage = 0;


            foreach ( HealthStats found in windowData.Values )
            {
                float thisDaysUsage = found.GetStatistic( HealthNotificationStatistics.UsageAsSeconds );

                if ( thisDaysUsage > 0 )
                {
                    daysWithUsage++;
                    totalUsage += thisDaysUsage;

                    float thisDaysStat = GetNotificationStat( notificationFlag, found );

                    if ( thisDaysStat >= 0 )
                    {
                        if ( notificationFlag.Definition.Id == EntitySettingDefinitionId.NotificationFlagCAAITrend )
                        {
                            // For CAAI, the % change is based on number of seconds of CAAI.
                            // We don't currently store the CAAI seconds, but we have the CAAI count (= the index) and the CAAI per hour. So, the following conversion to 
                            // percent is valid.

                            thisDaysStat = thisDaysStat / thisDaysUsage * 100;
                        }

                        if ( dayList.Count == 0 )
                        {
                            firstDay = found.Date;
                        }

                        // x is days since the first included day, so gaps between days keep their
                        // real spacing in the fit.
                        dayList.Add( ( found.Date - firstDay ).TotalDays );
                        valueList.Add( thisDaysStat );
                    }
                }
            }


            if ( dayList.Count != valueList.Count )
            {
                throw new EncoreNetException( "ComputeTrendStatisticForTheWindow: internal error" );
            }


            // Accumulate that stat over the days
            float rv = -1;
            // Fewer than two points cannot define a slope, so -1 is returned.
            if ( dayList.Count > 1 )
            {
                double yIntercept = 0;
                double slope = 0;

                // determine slope for the given data points
                LinearLeastSquaresFit.FindBestFitLine( dayList, valueList, ref yIntercept, ref slope );


                // find the X values for the first and last day of the already recorded data
                double firstDayX = slope * dayList[0] + yIntercept;
                double lastDayX = slope * dayList[dayList.Count - 1] + yIntercept;


                // subtract these values to get trend over the time for the valid days in the given range
                rv = (float)( lastDayX - firstDayX );
            }


            return rv;
        }





        /// <summary>
        /// All comparisons are strict. Triggered breaths and TV fire below the threshold, and their
        /// trends fire below its negative. RR and MV fire outside a min/max range, and their trends
        /// on either sign. Unlisted flags return false.
        /// </summary>
        private static bool NotificationConditionMet( float actual, EntitySetting notificationFlag, EntitySettings allSettings )
        {
            bool rv = false;

            EntitySetting threshold = null;
            EntitySetting maxThreshold = null;

            switch ( notificationFlag.Definition.Id )
            {
                case EntitySettingDefinitionId.NotificationFlagAHIThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.AverageAHIPerHour ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagAHITrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInAHI ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagLeakThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.AverageLeak ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<short>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAIThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.AverageClearAirwayApneaIndex ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagCAAITrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInClearAirwayApneaIndex ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.AveragePeriodicBreathingPct ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagPBTrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInPeriodicBreathing ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.TriggeredBreaths ).ElementAt( 0 );
                    rv = ( actual < threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTriggeredBreathsTrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInTriggeredBreaths ).ElementAt( 0 );
                    rv = ( actual < -threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.PercentOfExcessivePressure ).ElementAt( 0 );
                    rv = ( actual > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.MinimumRespiratoryRate ).ElementAt( 0 );
                    maxThreshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.MaximumRespiratoryRate ).ElementAt( 0 );
                    rv = ( actual < threshold.GetValue<byte>() || actual > maxThreshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagRRTrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInRespiratoryRate ).ElementAt( 0 );
                    rv = ( Math.Abs( actual ) > threshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.TidalVolume ).ElementAt( 0 );
                    rv = ( actual < threshold.GetValue<short>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagTVTrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInTidalVolume ).ElementAt( 0 );
                    rv = ( actual < -threshold.GetValue<short>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVThreshold:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.MinimumMinuteVent ).ElementAt( 0 );
                    maxThreshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.MaximumMinuteVent ).ElementAt( 0 );
                    rv = ( actual < threshold.GetValue<byte>() || actual > maxThreshold.GetValue<byte>() );
                    break;
                case EntitySettingDefinitionId.NotificationFlagMVTrend:
                    threshold = allSettings.GetSettingsByDefinition( EntitySettingDefinitions.ChangeInMinuteVent ).ElementAt( 0 );
                    rv = ( Math.Abs( actual ) > threshold.GetValue<byte>() );
                    break;
            }

            return rv;
        }


        /// <summary>
        /// Generates a notification object.
        /// </summary>
        /// <param name="actual">The calculated statistic value based on the window</param>
        /// <param name="notificationFlag">notification flag/category</param>
        /// <param name="firstDay">first day of applicable data within the window</param>
        /// <param name="lastDay">last day of applicable data within the window</param>
        /// <param name="patient">patient object</param>
        private static Notification GenerateNotification( float actual, EntitySetting notificationFlag, DateTime firstDay,
                                                                    DateTime lastDay, Patient patient, LargeLeakNotificationUnits leakUnits,
                                                                    float totalUsage, int daysWithUsage )
        {
            PatientNotification rv = new PatientNotification();
            rv.Category = NotificationCategory.Patient;
            rv.Type = MapFlagSettingToNotificationType( notificationFlag );
            // BaseStatistic marks a flag with no mapped type.
            if ( rv.Type == NotificationType.BaseStatistic )
            {
                throw new EncoreNetException( "GenerateNotification: invalid notification type" );
            }


            rv.EffectiveDateRangeStart = firstDay;
            rv.EffectiveDateRangeEnd = lastDay;
            rv.Patient = patient;

            //convert result to string for notification's data
            string valueFormatted = actual.ToString( "F1", System.Globalization.CultureInfo.InvariantCulture );

            // Special handling required for leak notification
            if ( notificationFlag.Definition.Id != EntitySettingDefinitionId.NotificationFlagLeakThreshold )
            {
                rv.Data = valueFormatted;
            }
            else if ( leakUnits == LargeLeakNotificationUnits.Percent )
            {
                // A5 leak calculation
                float asLeakInMinutePerNight = actual * 60.0f * daysWithUsage / totalUsage * 100.0f;
                string asLeakInMinutePerNightFormatted = Math.Round( asLeakInMinutePerNight, 1 ).ToString( System.Globalization.CultureInfo.InvariantCulture );
                {
                    rv.Data = valueFormatted + " - " + asLeakInMinutePerNightFormatted;
                }

            }
            else if ( leakUnits == LargeLeakNotificationUnits.AsLeakRateInLPerMin )
            {
                // A9 leak calculation
                // "actual" is percent of therapy time, converted to L/min
                float largeLeak = actual / 100 * totalUsage / daysWithUsage / 60;
                string largeLeakFormatted = Math.Round( largeLeak, 1 ).ToString( System.Globalization.CultureInfo.InvariantCulture );
                {
                    rv.Data = largeLeakFormatted + " - " + valueFormatted;
                }
            }


            return rv;
        }
    }
}
