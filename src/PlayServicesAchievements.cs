/*
 * Reports achievement progress to Google Play Games through Unity's Social API. UpdateAchievements
 * is a coroutine covering the obstacles cleared, obstacles hit, digging and jumping groups. For
 * each one it adds the stored lifetime total to the current run's count and unlocks every
 * achievement whose threshold from GetRequiredCount is reached. It then turns the stored total
 * distance into a percentage of each run-distance threshold and sends that percentage as increment
 * steps. The enum spaces the groups by hundreds, and each loop walks from a group's first member
 * up to its Max boundary.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SocialPlatforms;

public class PlayServicesAchievements : MonoBehaviour, IAchievements {

    // Achievement Identifiers
    private enum AchievementType
    {
        // Run Distance
        keQuickDash = 0,            // Total distance achievements
        keSeasonedSprinter = 1,     // Total distance achievements
        keWellTravelled = 2,        // Total distance achievements
        keExplorer = 3,             // Total distance achievements
        keMarathonMaster = 4,       // Total distance achievements
        /// <summary>
        /// Each loop stops before its Max value. A new achievement must go below its group's
        /// boundary with the boundary raised, and it needs cases in GetAchievementID and in its
        /// threshold method.
        /// </summary>
        keRunMax = 5,               // Boundary: Do not use as an achievement type

        // Obstacles Cleared
        keNavigation = 100,             // Passing achievements
        keAthelete = 101,               // Passing achievements
        keAcrobat = 102,                // Passing achievements
        keAwesomeAgility = 103,         // Passing achievements
        keRovingRoyally = 104,          // Passing achievements
        keObstaclesClearedMax = 105,    // Boundary: Do not use as an achievement type

        // Obstacles Hit
        kePersistent = 200,             // Obstacles Hit achievements
        keHardHeaded = 201,             // Obstacles Hit achievements
        keWillOfSteel = 202,            // Obstacles Hit achievements
        keBulldozerWannabe = 203,       // Obstacles Hit achievements
        keObstaclesHitMax = 204,        // Boundary: Do not use as an achievement type

        // Digging
        keTraining = 300,               // Amount dug achievements
        keExcavator = 301,              // Amount dug achievements
        keDreamOfDigging = 302,         // Amount dug achievements
        keLookingForTreasure = 303,     // Amount dug achievements
        keEarthBorn = 304,              // Amount dug achievements
        keTenaciousTunneler = 305,      // Amount dug achievements
        keDigMax = 306,                 // Boundary: Do not use as an achievement type

        // Jumping
        kePractice = 400,               // Amount jumped achievements
        kePogoStick = 401,              // Amount jumped achievements
        keLoveOfLeaping = 402,          // Amount jumped achievements
        keRabbitRunner = 403,           // Amount jumped achievements
        keAirBorn = 404,                // Amount jumped achievements
        keWingedFeet = 405,             // Amount jumped achievements
        keJumpMax = 406,                // Boundary: Do not use as an achievement type
    }

	public void ShowUI()
    {
        // Opens the platform's own achievements screen.
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Unlocks in one step: it reports 100 percent once count reaches requiredCount and sends
    /// nothing below that, so partial progress is not shown. The result callback is ignored.
    /// </summary>
    void UpdateClearedAchievement(AchievementType type, UInt64 count, UInt64 requiredCount)
    {
        if (requiredCount <= count)
        {
            Social.ReportProgress(GetAchievementID(type), 100f, param=>{});
        }
    }

    public IEnumerator UpdateAchievements(GameStats s, PlayerGameData data)
    {
        // Enum values step with ++. Example: a stored 990 plus 15 this run gives 1005, which
        // unlocks the 10, 100 and 1000 thresholds but not 5000 or 10000.
        for (AchievementType i = AchievementType.keNavigation; i < AchievementType.keObstaclesClearedMax; ++i)
        {
            UpdateClearedAchievement(i, data.TotalObstaclesClearedCount + s.ObstaclesClearedCount, GetRequiredCount(i));
            // Reports are spaced 0.1 seconds apart, and with 26 achievements over the five loops
            // the coroutine runs for about 2.6 seconds.
            yield return new WaitForSeconds(0.1f);
        }

        // Hits follow the same unlock rule, with 30, 150, 500 and 2000 hits unlocking the four
        // members in turn.
        for (AchievementType i = AchievementType.kePersistent; i < AchievementType.keObstaclesHitMax; ++i)
        {
            UpdateClearedAchievement(i, data.TotalHits + s.Hits, GetRequiredCount(i));
            yield return new WaitForSeconds(0.1f);
        }

        // Digging spans six members, from 50 up to 10000 digs.
        for (AchievementType i = AchievementType.keTraining; i < AchievementType.keDigMax; ++i)
        {
            UpdateClearedAchievement(i, data.TotalDigs + s.Digs, GetRequiredCount(i));
            yield return new WaitForSeconds(0.1f);
        }

        // Jumping mirrors digging, with thresholds from 50 to 10000 jumps.
        for (AchievementType i = AchievementType.kePractice; i < AchievementType.keJumpMax; ++i)
        {
            UpdateClearedAchievement(i, data.TotalJumps + s.Jumps, GetRequiredCount(i));
            yield return new WaitForSeconds(0.1f);
        }

        // Distance progress comes only from the stored TotalDistance; the current run's stats are
        // not added here.
        float inc = 0f;
        for (AchievementType i = AchievementType.keQuickDash; i < AchievementType.keRunMax; ++i )
        {
            // get % increment
            inc = GetRunAchievementInc(i, data);

            // convert to %
            inc = inc * 100f;

            // The fraction passes 1 once the distance exceeds the threshold, so the percentage is
            // capped. Example: a total of 250 gives 250 against the 100 threshold, capped to 100,
            // and 50 against the 500 threshold.
            if (inc > 100) {
                inc = 100;
            }

            // The rounded percentage, between 0 and 100, is passed as the step count, and the
            // result callback is ignored.
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(GetAchievementID(i), Mathf.RoundToInt(inc), param => { });
            yield return new WaitForSeconds(0.1f);
        }
    }

    //
    // Mapping Achievements to Google Identifiers 
    //
    string GetAchievementID(AchievementType type)
    {
        switch (type)
        {
            // Run Distance
            case AchievementType.keQuickDash:
                return "ACHIEVEMENT_ID_QUICK_DASH";
            case AchievementType.keSeasonedSprinter:
                return "ACHIEVEMENT_ID_SEASONED_SPRINTER";
            case AchievementType.keWellTravelled:
                return "ACHIEVEMENT_ID_WELL_TRAVELLED";
            case AchievementType.keExplorer:
                return "ACHIEVEMENT_ID_EXPLORER";
            case AchievementType.keMarathonMaster:
                return "ACHIEVEMENT_ID_MARATHON_MASTER";

            // Obstacles Cleared
            case AchievementType.keNavigation:
                return "ACHIEVEMENT_ID_NAVIGATION";
            case AchievementType.keAthelete:
                return "ACHIEVEMENT_ID_ATHLETE";
            case AchievementType.keAcrobat:
                return "ACHIEVEMENT_ID_ACROBAT";
            case AchievementType.keAwesomeAgility:
                return "ACHIEVEMENT_ID_AWESOME_AGILITY";
            case AchievementType.keRovingRoyally:
                return "ACHIEVEMENT_ID_ROVING_ROYALLY";

            // Obstacles Hit
            case AchievementType.kePersistent:
                return "ACHIEVEMENT_ID_PERSISTENT";
            case AchievementType.keHardHeaded:
                return "ACHIEVEMENT_ID_HARD_HEADED";
            case AchievementType.keWillOfSteel:
                return "ACHIEVEMENT_ID_WILL_OF_STEEL";
            case AchievementType.keBulldozerWannabe:
                return "ACHIEVEMENT_ID_BULLDOZER_WANNABE";

            // Digging
            case AchievementType.keTraining:
                return "ACHIEVEMENT_ID_TRAINING";
            case AchievementType.keExcavator:
                return "ACHIEVEMENT_ID_EXCAVATOR";
            case AchievementType.keDreamOfDigging:
                return "ACHIEVEMENT_ID_DREAM_OF_DIGGING";
            case AchievementType.keLookingForTreasure:
                return "ACHIEVEMENT_ID_LOOKING_FOR_TREASURE";
            case AchievementType.keEarthBorn:
                return "ACHIEVEMENT_ID_EARTH_BORN";
            case AchievementType.keTenaciousTunneler:
                return "ACHIEVEMENT_ID_TENACIOUS_TUNNELER";

            // Jumping
            case AchievementType.kePractice:
                return "ACHIEVEMENT_ID_PRACTICE";
            case AchievementType.kePogoStick:
                return "ACHIEVEMENT_ID_POGO_STICK";
            case AchievementType.keLoveOfLeaping:
                return "ACHIEVEMENT_ID_LOVE_OF_LEAPING";
            case AchievementType.keRabbitRunner:
                return "ACHIEVEMENT_ID_RABBIT_RUNNER";
            case AchievementType.keAirBorn:
                return "ACHIEVEMENT_ID_AIR_BORN";
            case AchievementType.keWingedFeet:
                return "ACHIEVEMENT_ID_WINGED_FEET";
        }

        // Any value without a case, including the Max boundaries, ends here with a log message and
        // an empty id.
        Debug.Log("Unknown Achievement");
        return string.Empty;
    }

    // Obstacle Hit Count Achievements
    UInt64 GetRequiredHitCount(AchievementType type)
    {
        switch (type)
        {
            case AchievementType.kePersistent:
            case AchievementType.keHardHeaded:
            case AchievementType.keWillOfSteel:
            case AchievementType.keBulldozerWannabe:
                break;
        }
        Debug.Log("Unknown Achievement");
        return 0ul;
    }

    // Generic Count Achievements
    UInt64 GetRequiredCount(AchievementType type)
    {
        // Thresholds grow within each group, and the loops in UpdateAchievements compare running
        // totals against them.
        switch (type)
        {
            // Obstacle clear counts
            case AchievementType.keNavigation:
                return 10;
            case AchievementType.keAthelete:
                return 100;
            case AchievementType.keAcrobat:
                return 1000;
            case AchievementType.keAwesomeAgility:
                return 5000;
            case AchievementType.keRovingRoyally:
                return 10000;

            // Hit count
            case AchievementType.kePersistent:
                return 30;
            case AchievementType.keHardHeaded:
                return 150;
            case AchievementType.keWillOfSteel:
                return 500;
            case AchievementType.keBulldozerWannabe:
                return 2000;

            // Digging
            case AchievementType.keTraining:
                return 50;
            case AchievementType.keExcavator:
                return 100;
            case AchievementType.keDreamOfDigging:
                return 500;
            case AchievementType.keLookingForTreasure:
                return 1000;
            case AchievementType.keEarthBorn:
                return 5000;
            case AchievementType.keTenaciousTunneler:
                return 10000;
        
            // Jumping
            case AchievementType.kePractice:
                return 50;
            case AchievementType.kePogoStick:
                return 100;
            case AchievementType.keLoveOfLeaping:
                return 500;
            case AchievementType.keRabbitRunner:
                return 1000;
            case AchievementType.keAirBorn:
                return 5000;
            case AchievementType.keWingedFeet:
                return 10000;
        }

        // Run-distance members and the boundaries have no threshold here and return 0, which any
        // count would reach.
        Debug.Log("Unknown Achievement");
        return 0ul;
    }

    // Get progress fraction
    float GetRunAchievementInc(AchievementType achievement, PlayerGameData data)
    {
        // Returns progress as a fraction of each distance threshold. The float cast makes the
        // division fractional, so 250 over 500 gives 0.5, and values above 1 are capped by the
        // caller.
        switch (achievement)
        {
            case AchievementType.keQuickDash:
                // Example: a total distance of 80 gives 0.8 against this first threshold of 100.
                return (float)data.TotalDistance / 100;
            case AchievementType.keSeasonedSprinter:
                return (float)data.TotalDistance / 500;
            case AchievementType.keWellTravelled:
                return (float)data.TotalDistance / 1000;
            case AchievementType.keExplorer:
                return (float)data.TotalDistance / 10000;
            case AchievementType.keMarathonMaster:
                // The largest threshold needs a total of 50000 to reach a fraction of 1.
                return (float)data.TotalDistance / 50000;
        }

        // Values outside the run-distance group return 0, which the caller sends as 0 steps.
        Debug.Log("Unknown Achievement");
        return 0;
    }
}
