/*
 * Plain enums naming game concepts: cloud functions, config and player-data keys, currencies,
 * damage, item attributes, modes, localization text, lobby spawns, sorting layers, teams, UI
 * sounds, stats and weapon classes. They carry no behaviour. Each member's number is its position
 * from 0 unless it is set explicitly, so reordering or inserting members renumbers every later
 * one, while appending at the end keeps existing values. Only ConfigDataKeys, CurrencyType and
 * TeamColors set any value by hand.
 */
using UnityEngine;

namespace Enums
{
    /// <summary>
    /// Six members, from GetServerTime at 0 to SendEmptyLobbyNotification at 5.
    /// </summary>
    public enum CloudCodeFunctionNames
    {
        GetServerTime,
        PurchaseGameItem,
        MatchEndReport,
        ReportHacker,
        PerformDLCValidation,
        SendEmptyLobbyNotification,
    }

    /// <summary>
    /// none is pinned to -1, so the real keys start at 0: roomPointLimit is 0 and lobbyInfoMessage,
    /// the thirteenth key, is 12.
    /// </summary>
    public enum ConfigDataKeys
    {
        none = -1,
        roomPointLimit,
        roomMatchLength,
        timeToAgeRoom,
        minimumStartingPlayers,
        killBonusScore,
        tracersLocalOnly,
        serversUnavailable,
        gameVersion,
        lobbyMaxPlayers,
        dlcBundleToFeature,
        nextMonthTeaserImageFileId,
        mapRotationList,
        lobbyInfoMessage
    }
    
    /// <summary>
    /// Every value is explicit and none is 0, so an unset field of this type, whose default is 0,
    /// matches no named member. RM alone is negative.
    /// </summary>
    public enum CurrencyType{
        RM = -1,
        ST = 1,
        GP = 2,
        GM = 3,
        PT = 4
    }
    
    /// <summary>
    /// Four kinds, from ByWeapon at 0 to ByMeleeWeapon at 3.
    /// </summary>
    public enum DamageType
    {
        ByWeapon,
        ByAbility,
        BySuicide,
        ByMeleeWeapon,
    }

    /// <summary>
    /// Holds 120 members with implicit values, from None at 0 to LargeIcon at 119. DamageType and
    /// WeaponClass here are members, distinct from the enums of the same names in this file.
    /// </summary>
    public enum GameItemAttributeTypes
    {
        None,
        AbilityCooldown,
        AbilityDuration,
        AbilityPotency,
        CastDuration,
        Accuracy,
        AoeDuration,
        AoeMaxDamage,
        AoePrefab,
        AppliedEffectDuration,
        AutoFire,
        BackwardSpeed,
        ChangeFireType,
        CharacterType,
        Cloak,
        Cooldown,
        CriticalStrikeChance,
        CriticalStrikeDamage,
        Damage,
        DamageType,
        DefaultAbilitySlot1,
        DefaultAbilitySlot2,
        DefaultAbilitySlot3,
        DefaultSkin,
        DefaultPrimaryWeapon,
        DisableAttack,
        FiringMode,
        ForceInput,
        ForwardSpeed,
        HealthRegen,
        HealthRegenAfterKill,
        HourLimit,
        IconName,
        LevelRequirement,
        LockOnSpeed,
        MagazineSize,
        MatchLimit,
        MaxGroundAcceleration,
        MaxHealth,
        ModifyDamageForShots,
        ModifyCharacterMovementSpeed,
        ModifyDamageForDuration,
        ModifyMaxHealth,
        ModifyMovementSpeed,
        ModifyProjectileSize,
        ModifyRateOfFire,
        MoveSpeed,
        MuzzleFlashPrefab,
        Penetration,
        PlayAnimationEvent,
        PlayUpperAnimationEvent,
        PrefabName,
        ProfileRandomizer,
        ProjectileImpactPrefab,
        ProjectilePrefab,
        ProjectileSpeed,
        RateOfFire,
        ReloadSpeed,
        SidewaysSpeed,
        SoftCurrencyMultiplier,
        SpawnDelay,
        SpawnPrefabAsChild,
        SpawnPrefabAtAngleController,
        SpawnPrefabAtPlayer,
        SpawnPrefabAtReticle,
        SpawnWeaponReplacementPrefab,
        StatusEffect,
        StickyAimingRange,
        TickAmount,
        XPMultiplier,
        ZoomAmount,
        AmmoUsedPerShot,
        RechargeAmount,
        FallOffDamage,
        DamageOverTime,
        TimesToExplode,
        PrefabDealsConstantDamage,
        TurretRange,
        MultipliesDamageByCurrentWeapon,
        WeaponProfileNameForTurret,
        TurretTarget,
        Owner,
        JumpToHeight,
        AddMelee,
        Tier,
        ModifyProtection,
        ModifyReloadSpeed,
        ReplaceCharacterMaterial,
        ModifyHealthRegen,
        EquipWeapon,
        EffectAmount,
        MaxEffectAmount,
        ReleaseVersion,
        ArmorGroup,
        ArmorSlot,
        SortOrder,
        StickyAimingRadius,
        WeaponSlot,
        DefaultSecondaryWeapon,
        WeaponClass,
        IsConsumable,
        BonusAmount,
        MissionType,
        MapName,
        IAPType,
        Text,
        SpawnPrefabAtTarget,
        DropPrefabAtTarget,
        Level,
        NumSlots,
        UniqueToken,
        Reticle,
        RotationSpeed,
        MovableMaxSpeed,
        MovableAcceleration,
        MovableDeceleration,
        MovableRotateSpeed,
        MovableJumpStrength,
        MovableRotationOverrideRange,
        LargeIcon
    }

    /// <summary>
    /// None takes 0, which makes it the value of any unset field; DeathMatch is 1.
    /// </summary>
    public enum GameModeType
    {
        None,
        DeathMatch,
        Tutorial,
        TimedMatch
    }

    /// <summary>
    /// None takes 0, so Tooltip1 to Tooltip11 match their digits as 1 to 11. The last member,
    /// PushNotificationRequest, is 101.
    /// </summary>
    public enum LocalizationConstantsKeys
    {
        None,
        Tooltip1,
        Tooltip2,
        Tooltip3,
        Tooltip4,
        Tooltip5,
        Tooltip6,
        Tooltip7,
        Tooltip8,
        Tooltip9,
        Tooltip10,
        Tooltip11,
        AppOutOfDate,
        NoInternet,
        ConnectFailed,
        GameFull,
        JoinFailed,
        InvalidPassword,
        BlockUser,
        UnblockUser,
        EmptySubject,
        EmptyBody,
        CreateRoomFailed,
        Disconnected,
        IAPVerification,
        IAPTransaction,
        FacebookLogin,
        IAPVerified,
        RemovedFromGame,
        ConfirmLeave,
        ConfirmLeaveRanked,
        MatchConnectFailed,
        EnterPassword,
        Password,
        ProfileFetchFailed,
        PurchaseInventoryFetchFailed,
        AccountUpdateFailed,
        UsernameChanged,
        EnterName,
        NewName,
        Retry,
        Block,
        Ok,
        Reconnect,
        Close,
        Enter,
        Cancel,
        CommunicatingWithServer,
        CreatingRoom,
        JoiningRoom,
        FetchingStoreItems,
        UpdatingName,
        RetrievingMail,
        FirstPerson,
        ThirdPerson,
        InvertOn,
        InvertOff,
        ConnectingToChat,
        ConnectedToChat,
        SpamMessage,
        AlreadyEnteredCode,
        InvalidCode,
        ReferralCodeError,
        ReceivedReferralRewards,
        ShareCodeMessage,
        ConfirmEquipAugment,
        EquipAugmentError,
        SameAugmentEquipped,
        ConfirmUnequipAugment,
        NotEnoughCurrency,
        UnequipAugmentError,
        ConfirmDismantle,
        DismantleError,
        Free,
        ChestAvailable,
        ChestTimer,
        YouGot,
        AssaultRifle,
        SniperRifle,
        Smg,
        Minigun,
        Shotgun,
        Unique,
        Pistol,
        RocketLauncher,
        TimeLeft,
        Channel,
        ChangeChannel,
        EnterChannel,
        InvalidChannel,
        QualitySettingsWarning,
        ConfirmBlockPlayer,
        ConfirmUnblockPlayer,
        YouHaveBeenBanned,
        LengthOfBan,
        InappropriateContent,
        InappropriateLanguage,
        PlayerHarassment,
        Hacking,
        Negativity,
        ChatSpam,
        PushNotificationRequest
    }

    /// <summary>
    /// Two spawn choices; Starting is 0 and so the default.
    /// </summary>
    public enum LobbySpawn
    {
        Starting,
        MatchmakingGate
    }

    /// <summary>
    /// Holds 21 keys valued 0 to 20 by position; the chat keys chatBlockList, chatBanExpiration and
    /// chatBanReason are 18 to 20.
    /// </summary>
    public enum PlayerDataKeys
    {
        InitialAccountSetupCompleted,
        MissionProgress,
        equippedAccountIcon,
        lastPlayedCharacter,
        lastPlayedVersion,
        MissionRewardData,
        MissionTier,
        MissionProfile,
        claimedSocialRewards,
        lastFreecommonChest,
        lastFreepremiumChest,
        nextMissionUpdate,
        numberOfReferrals,
        usedReferralCode,
        currentDailyReward,
        lastDailyReward,
        completedTutorial,
        isAdmin,
        chatBlockList,
        chatBanExpiration,
        chatBanReason
    }

    /// <summary>
    /// Four layers, from MainUI at 0 to PopupNonUI at 3.
    /// </summary>
    public enum SortingLayers
    {
        MainUI,
        MainNonUI,
        PopupUI,
        PopupNonUI
    }
    
    /// <summary>
    /// Blue, Red and Orange are 0 to 2 by position. Neutral is fixed at 100, so colours appended
    /// after Orange take 3, 4 and so on, well short of it.
    /// </summary>
    public enum TeamColors
    {
        Blue,
        Red,
        Orange,
        Neutral = 100
    }

    /// <summary>
    /// One is 0, Two is 1, Spectator is 2; cast to TeamColors, 2 is Orange.
    /// </summary>
    public enum TeamNumbers
    {
        One,
        Two,
        Spectator
    }


    /// <summary>
    /// Eleven cues, from GenericTap at 0 to XpBarFill at 10.
    /// </summary>
    public enum UISoundEffect
    {
        GenericTap,
        Exit,
        EquipItem,
        ModifyItem,
        LevelUp,
        ObtainCurrency,
        OpenEquipMenu,
        OpenIAPMenu,
        OpenSideMenu,
        OpenChest,
        XpBarFill,
    }
    
    /// <summary>
    /// Ten counters by position, from xp at 0 to HackingReports at 9.
    /// </summary>
    public enum UserStat
    {
        xp,
        totalKills,
        totalDeaths,
        gamesWon,
        gamesLost,
        highestKillStreak,
        minutesPlayed,
        LoginCounter,
        HackerReports,
        HackingReports
    }
    
    /// <summary>
    /// Two members: Cannon is 0 and AssaultCannons is 1.
    /// </summary>
    public enum WeaponClass
    {
        Cannon,
        AssaultCannons
    }
}
