// The Evolv engine's namespaces that the game imports but uses nothing from; each needs one type
// so that its using line compiles.
namespace Evolv.EvAudio { public static class EvNamespace { } }
namespace Evolv.EvBase { public static class EvNamespace { } }
namespace Evolv.EvCore { public static class EvNamespace { } }
namespace Evolv.EvEngine_Library { public static class EvNamespace { } }
namespace Evolv.EvGame_Library { public static class EvNamespace { } }
namespace Evolv.EvGameState.EvGameScreens.EvGameScreenItems { public static class EvNamespace { } }
namespace Evolv.EvGameState.EvGameScreens.EvLoadRoutine { public static class EvNamespace { } }
namespace Evolv.EvGameState.EvGameScreens.EvSimulateMovementScreens { public static class EvNamespace { } }
namespace Evolv.EvGraphics.Ev3DItems.EvOrtho.EvRoadScenes { public static class EvNamespace { } }
namespace Evolv.EvGraphics.Ev3DItems.EvPersp { public static class EvNamespace { } }
namespace Evolv.EvGraphics.Ev3DItems.EvPlanetsHandling.EvSolarSystemsHandling { public static class EvNamespace { } }
namespace Evolv.EvGraphics.EvCamera { public static class EvNamespace { } }
namespace Evolv.EvGraphics.EvTrack { public static class EvNamespace { } }
namespace Evolv.EvLanguages { public static class EvNamespace { } }
namespace Evolv.EvMaterial { public static class EvNamespace { } }
namespace Evolv.EvMisc { public static class EvNamespace { } }
namespace Evolv.EvPhysics.EvCollisions { public static class EvNamespace { } }
namespace Evolv.EvRendering { public static class EvNamespace { } }
namespace Evolv.EvResources { public static class EvNamespace { } }
namespace Evolv.EvScreens { public static class EvNamespace { } }
namespace Evolv.EvSerialisation { public static class EvNamespace { } }
namespace Evolv.EvTimer { public static class EvNamespace { } }
namespace Evolv.EvTracing { public static class EvNamespace { } }
namespace Evolv.EvWinRT { public static class EvNamespace { } }
