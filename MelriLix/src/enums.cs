namespace MelriLix {
    /// <summary>
    /// Load case categories. The comment on each member gives its meaning.
    /// </summary>
    public enum LoadCaseType {
        USER,      //      User defined
        D,         //      Dead Load
        L,         //      Live Load
        LR,        //      Roof Live Load
        W,         //      Wind Load
        E,         //      Earth Quake Load
        S,         //      Snow Load
        R,         //      Rain Load
        IP,        //      Initial Internal Pressure
        EP,        //      Equivalent Internal Pressure
        WP,        //      Wind Pressure
        FP,        //      Fluid Pressure
        SF,        //      Shrinkage/Casting Friction
        B,         //      Buoyancy
        CR,        //      Creep
        SH,        //      Shrinkage
        T,         //      Temperature
        PS,        //      Prestress
        CS,        //      Construction Stage
        ER,        //      Erection
        IL,        //      Impact Load
        BK,        //      Braking
        WL,        //      Wheel Load
        CF,        //      Centrifugal Force
        CO,        //      Collision Force
        TPG,       //      Temporary or Erection Live Load on Partially on Completed Unit
    };

    /// <summary>
    /// Categories of load combinations.
    /// </summary>
    public enum LoadCombType {
        GEN,
        STEEL,
        CONC,
        SRC,
        FDN,
    };

    /// <summary>
    /// Concentrated and uniform forms of force and moment loads.
    /// </summary>
    public enum LoadType {
        CONLOAD,
        CONMOMENT,
        UNILOAD,
        UNIMOMENT,
    };

    public enum SectionType {
        DBUSER,
        VALUE,
        SRC,
        COMBINED,
    };

    /// <summary>
    /// Identifiers for steel section databases. The _US and _SI suffixes are the unit variants of
    /// the same database.
    /// </summary>
    public enum SectionDB {
        AISC2K_US,
        AISC2K_SI,
        AISC,
        CISC02_US,
        CISC02_SI,
        BS,
        DIN,
        UNI,
        JIS2K,
        JIS,
        KS,
        GB_YB,
        PACIFIC_SI,
         IS84,
    };

    public enum MaterialType {
        STEEL,
        CONC,
        SRC,
        USER,
    };

    /// <summary>
    /// Force units for the analysis data.
    /// </summary>
    public enum ForceUnitItems {
        kips,
        lbf,
        tonf,
        kN,
        N,
        kgf,
    };

    /// <summary>
    /// Length units for the analysis data.
    /// </summary>
    public enum LengthUnitItems {
        ft,
        IN,
        m,
        cm,
        mm,
    };

    /// <summary>
    /// Analysis element kinds. NONE stands for no element type.
    /// </summary>
    public enum ElementType {
        TRUSS,
        BEAM,
        BRACE,
        TENSTR,
        COMPTR,
        PLATE,
        PLSTRS,
        PLSTRN,
        AXISYM,
        SOLID,
        WALL,
        FLOOR,
        CURVEDBEAM,
        NONE,
    };

    /// <summary>
    /// Geometric kind of a boundary condition: at a point, along a line or over an area.
    /// </summary>
    public enum BCType {
        Point,
        Line,
        Area
    };

    public enum BCState {
        Fixed,
        Pinned,
        Roller,
        User,
    };

    /// <summary>
    /// How one degree of freedom is held: fixed, released or held by a spring.
    /// </summary>
    public enum BCTranslationRotation {
        Fixed,
        Released,
        Spring,
    };

    /// <summary>
    /// Edit state of a member: unchanged, edited, deleted or new.
    /// </summary>
    public enum MemberStatus {
        Original,
        Edit,
        Delete,
        New,
    };
}
