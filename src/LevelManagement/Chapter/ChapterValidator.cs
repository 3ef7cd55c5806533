/*
 * Checks a chapter and collects one message for each problem it finds. Duplicate level identifiers
 * add a message and an error code but do not fail validation; every other problem makes the result
 * false. Containers are numbered from 1 in list order for the messages. Each container is checked
 * for unresolvable levels, an empty level list and empty non-localized texts.
 */
using System.Collections.Generic;

public static class ChapterValidator
{
    public enum ErrorCode
    {
        DuplicateLevelIdentifiers,
    }

    public static bool Validate(Chapter chapter, bool checkContest, out List<string> errors, out List<ErrorCode> errorCodes)
    {
        bool success = true;

        errors = new List<string>();
        errorCodes = new List<ErrorCode>();

        if (chapter.Title.Content.IsNullOrEmpty())
        {
            errors.Add("Chapter title is empty");
            success = false;
        }

        // With no containers, the contest check and all per-container checks are skipped.
        if (chapter.LevelContainers.Count == 0)
        {
            errors.Add("Level list is empty");
            success = false;
        }
        else
        {
            // The contest rule applies only when checkContest is true and the chapter is in a
            // contest.
            if (checkContest && chapter.InContest && chapter.LevelContainers.Count > 1)
            {
                errors.Add("Contest chapters cannot have more than one level container");
                success = false;
            }

            if (chapter.HasDuplicatedLevelIds())
            {
                errors.Add("Chapter has duplicated level identifiers.");
                errorCodes.Add(ErrorCode.DuplicateLevelIdentifiers);
            }

            int currentLevelId = 1;
            foreach (ChapterLevelContainer levelContainer in chapter.LevelContainers)
            {
                foreach (ChapterLevel chapterLevel in levelContainer.Levels)
                {
                    // Stops at the first level whose id, or whose alternate level's id,
                    // LevelManager can't find. Each container therefore reports this error at most
                    // once.
                    if (LevelManager.GetLevelById(chapterLevel.LevelId) == null
                        || (chapterLevel.AlternateLevel != null
                            && LevelManager.GetLevelById(chapterLevel.AlternateLevel.LevelId) == null))
                    {
                        errors.Add($"Level {currentLevelId} has at least one invalid level assigned");
                        success = false;
                        break;
                    }
                }

                if (levelContainer.Levels.Count == 0)
                {
                    errors.Add($"Level {currentLevelId} has no assigned levels");
                    success = false;
                }

                // Texts marked Localize are exempt from these checks. For example, a container
                // with an empty non-localized title and an empty non-localized objective yields
                // two messages.
                if (!levelContainer.Title.Localize && levelContainer.Title.Content.IsNullOrEmpty())
                {
                    errors.Add($"Level {currentLevelId} title is empty");
                    success = false;
                }

                if (!levelContainer.Objective.Localize && levelContainer.Objective.Content.IsNullOrEmpty())
                {
                    errors.Add($"Level {currentLevelId} objective is empty");
                    success = false;
                }

                if (!levelContainer.ChallengeTitle.Localize && levelContainer.ChallengeTitle.Content.IsNullOrEmpty())
                {
                    errors.Add($"Level {currentLevelId} challenge title is empty");
                    success = false;
                }

                if (!levelContainer.Challenge.Localize && levelContainer.Challenge.Content.IsNullOrEmpty())
                {
                    errors.Add($"Level {currentLevelId} challenge is empty");
                    success = false;
                }

                // currentLevelId counts containers, not levels, so the third container is reported
                // as Level 3.
                currentLevelId++;
            }
        }


        return success;
    }
}
