/*
 * Defines plain data classes for engine, race, track, ship, particle and world settings, along
 * with ContentTypeReader subclasses that rebuild several of them from compiled content streams.
 * Each reader ignores existingInstance, creates a new object and pulls values in a fixed sequence.
 * That sequence is the binary contract with whatever wrote the content, so any added, removed or
 * reordered field needs the same change on the writing side. Readers that call ReadObject hand
 * nested values to whichever reader is registered for that type; for example, the track reader
 * depends on the TrackPoint and TrackWidth readers for its list entries. EvDirectories derives
 * folder paths from the title location and from a fixed relative path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


/*
 * Share structure between Host and Tool
 */
namespace EvSharedStruct
{
    /// <summary>
    /// Window placement and size, font spacing and editor panel positions. The initialisers are the
    /// defaults for objects built directly; EvEngineSettingsReader overwrites the fields it reads.
    /// </summary>
    public class EvEngineSettings
    {
        public bool m_full_screen = false;
        public int X_POS = 100;
        public int Y_POS = 100;
        public int GAME_WIDTH = 200;
        public int GAME_HEIGHT = 600;
        
        /// <summary>
        /// These are declared float, but the reader takes them from 32-bit integers, so a loaded
        /// value is always whole; for example, a stored 3 becomes 3.0f.
        /// </summary>
        public float FONT_0_SPACING = 0;
        public float FONT_1_SPACING = 0;

        public int EDITOR_POS_X = 0;
        public int EDITOR_POS_Y = 0;

        public int OPTION_POS_X = 0;
        public int OPTION_POS_Y = 0;

        public int COMMAND_POS_X = 0;
        public int COMMAND_POS_Y = 0;

        public int PROPERTY_POS_X = 0;
        public int PROPERTY_POS_Y = 0;

        public int TREE_VIEW_POS_X = 0;
        public int TREE_VIEW_POS_Y = 0;
    }

    public class EvEngineSettingsReader : ContentTypeReader<EvEngineSettings>
    {
        /// <summary>
        /// Reads one bool, then two ints for font spacing, the window rectangle, and the editor,
        /// option, command and property pairs. Font spacing is read before X_POS even though it is
        /// declared after it, so the writer's order matters here, not the class layout. Each
        /// ReadInt32 consumes 4 bytes, so after the bool the reader expects 14 × 4 = 56 bytes.
        /// </summary>
        protected override EvEngineSettings Read(ContentReader input, EvEngineSettings existingInstance)
        {
            EvEngineSettings settings = new EvEngineSettings();

            settings.m_full_screen = input.ReadBoolean();
 
            // The int returned by ReadInt32 is converted implicitly to float on assignment.
            settings.FONT_0_SPACING = input.ReadInt32();
            settings.FONT_1_SPACING = input.ReadInt32();
            
            settings.X_POS = input.ReadInt32();
            settings.Y_POS = input.ReadInt32();
            settings.GAME_WIDTH = input.ReadInt32();
            settings.GAME_HEIGHT = input.ReadInt32();

            settings.EDITOR_POS_X = input.ReadInt32();
            settings.EDITOR_POS_Y = input.ReadInt32();

            settings.OPTION_POS_X = input.ReadInt32();
            settings.OPTION_POS_Y = input.ReadInt32();

            settings.COMMAND_POS_X = input.ReadInt32();
            settings.COMMAND_POS_Y = input.ReadInt32();

            settings.PROPERTY_POS_X = input.ReadInt32();
            settings.PROPERTY_POS_Y = input.ReadInt32();

            return settings;
        }
    }

    public class EvPlanetSettingsReader : ContentTypeReader<EvPlanetSettings>
    {
        /// <summary>
        /// Reads a matrix followed by a string. This layout is byte-for-byte the same as the height
        /// map and asteroid readers, and only the target type differs.
        /// </summary>
        protected override EvPlanetSettings Read(ContentReader input, EvPlanetSettings existingInstance)
        {
            EvPlanetSettings planet = new EvPlanetSettings();

            planet.WORLD_MATRIX = input.ReadMatrix();
            planet.FILE_NAME = input.ReadString();

            return planet;
        }
    }

    /// <summary>
    /// Race description: file name, skybox name, lap count, checkpoint count and name.
    /// RaceSettingsReader fills it from the content stream.
    /// </summary>
    public class RaceSettings
    {
        public string m_RaceFileName;
        public string m_RaceSkybox;
        public int m_RaceNbLap;
        public int m_RaceNbCheckpoints;
        public string Race_Name;

    }

    public class RaceSettingsReader : ContentTypeReader<RaceSettings>
    {
        protected override RaceSettings Read(ContentReader input, RaceSettings existingInstance)
        {
            // Order is two strings, two ints, then one more string. Race_Name is read last even
            // though the other strings come first, so inserting a field anywhere shifts every
            // later read.
            RaceSettings races = new RaceSettings();

            races.m_RaceFileName = input.ReadString();
            races.m_RaceSkybox = input.ReadString();
            races.m_RaceNbLap = input.ReadInt32();
            races.m_RaceNbCheckpoints = input.ReadInt32();
            races.Race_Name = input.ReadString();

            return races;
        }
    }

    public class ChampionshipSettings
    {
        /// <summary>
        /// This can end up null, because ReadObject returns null when the stream recorded a null
        /// object.
        /// </summary>
        public List<string> m_ChampionshipRacesNames;
    }

    public class ChampionshipSettingsReader : ContentTypeReader<ChampionshipSettings>
    {
        protected override ChampionshipSettings Read(ContentReader input, ChampionshipSettings existingInstance)
        {
            ChampionshipSettings championship = new ChampionshipSettings();

            // ReadObject first reads a type-reader index and then the data, so the writer must
            // have emitted this list as an object and not as raw elements.
            championship.m_ChampionshipRacesNames = input.ReadObject<List<string>>();

            return championship;
        }
    }

    public class EvTrackDataReader : ContentTypeReader<EvTrackData>
    {
        /// <summary>
        /// Reads the point list, the width list, two scalars, two guard-rail scalars and six
        /// texture names, in that order. Every value goes through ReadObject, so each carries the
        /// object prefix that ReadObject expects.
        /// </summary>
        protected override EvTrackData Read(ContentReader input, EvTrackData existingInstance)
        {
            EvTrackData trackdata = new EvTrackData();

            // The point list is read into a temporary and then copied into the object's own list.
            List<EvTrackData.TrackPoint> tmp_points = input.ReadObject<List<EvTrackData.TrackPoint>>();

            // AddRange appends and keeps the list instance already held by the new EvTrackData.
            // Any entries its constructor places there stay ahead of the loaded points.
            trackdata.m_track_points.AddRange(tmp_points);

            // This field is assigned outright, so any list the constructor created is replaced by
            // the loaded one.
            trackdata.m_track_width     = input.ReadObject<List<EvTrackData.TrackWidth>>();

            // Even plain int and float values go through ReadObject here instead of ReadInt32 or
            // ReadSingle, so the stream must hold them in object form.
            trackdata.m_smooth_values_count     = input.ReadObject<int>();
            trackdata.m_default_road_width = input.ReadObject<float>();


            // The two guard-rail physics values follow directly after the default road width.
            trackdata.m_guard_rails_resitution = input.ReadObject<float>();
            trackdata.m_guard_rails_friction = input.ReadObject<float>();

            // The six strings come in texture/normal pairs: road, back road, then guard rail.
            // Swapping a pair in the writer silently swaps the maps.
            trackdata.m_road_texture_name     = input.ReadObject<string>();
            trackdata.m_road_normal_name = input.ReadObject<string>();

            trackdata.m_back_road_texture_name = input.ReadObject<string>();
            trackdata.m_back_road_normal_name = input.ReadObject<string>();

            trackdata.m_guard_rail_texture_name = input.ReadObject<string>();
            trackdata.m_guard_rail_normal_name = input.ReadObject<string>();

            return trackdata;
        }
    }

    public class EvTrackPointDataReader : ContentTypeReader<EvTrackData.TrackPoint>
    {
        protected override EvTrackData.TrackPoint Read(ContentReader input, EvTrackData.TrackPoint existingInstance)
        {
            // Each point holds only one Vector3, which is read through ReadObject like the track
            // reader's scalars.
            EvTrackData.TrackPoint trackpoint = new EvTrackData.TrackPoint();

            trackpoint.m_point  = input.ReadObject<Vector3>();

            return trackpoint;
        }
    }

    public class EvTrackWidthDataReader : ContentTypeReader<EvTrackData.TrackWidth>
    {
        protected override EvTrackData.TrackWidth Read(ContentReader input, EvTrackData.TrackWidth existingInstance)
        {
            EvTrackData.TrackWidth trackwidth = new EvTrackData.TrackWidth();

            // The position comes first and then the width; both are read as objects.
            trackwidth.m_position     = input.ReadObject<Vector3>();
            trackwidth.m_width      = input.ReadObject<float>();

            return trackwidth;
        }

    }

    /// <summary>
    /// Identity matrix and empty name until EvHeightMapSettingsReader replaces both.
    /// </summary>
    public class EvHeightMapSettings
    {
        public Matrix WORLD_MATRIX = Matrix.Identity;
        public string FILE_NAME = "";
    }

    public class EvHeightMapSettingsReader : ContentTypeReader<EvHeightMapSettings>
    {
        protected override EvHeightMapSettings Read(ContentReader input, EvHeightMapSettings existingInstance)
        {
            EvHeightMapSettings heightmap = new EvHeightMapSettings();

            heightmap.WORLD_MATRIX = input.ReadMatrix();
            heightmap.FILE_NAME = input.ReadString();

            return heightmap;
        }
    }
    
    /// <summary>
    /// Emitter parameters for a particle system. The object owns the Effect in m_effect and
    /// releases it through Dispose.
    /// </summary>
    public class EvParticlesSettings : IEvReflectionable
    {
        public int m_max_particles_count        = 100;
        public TimeSpan m_life                  = TimeSpan.FromSeconds(1);
        public float m_emitter_velocity         = 1.0f;
        public float m_min_yaw;
        /// <summary>
        /// By default yaw and pitch each span 0 (the unset minimum) to 2π ≈ 6.283 radians, which is
        /// a full turn.
        /// </summary>
        public float m_max_yaw                  = (float)(2 * Math.PI);
        public float m_min_pitch;
        public float m_max_pitch                = (float)(2 * Math.PI);
        
        public float m_distance_from_point_of_emission;

        public float m_min_speed;
        public float m_max_speed;

        /// <summary>
        /// This stays null until assigned; Dispose checks for that before releasing it.
        /// </summary>
        public Effect m_effect = null;           
        public string m_technique_name;

        /// <summary>
        /// With these defaults the blended colour is source × sourceAlpha + destination × (1 −
        /// sourceAlpha). For example, a particle with alpha 0.25 leaves 75% of the background
        /// showing.
        /// </summary>
        public Blend m_source_blend        = Blend.SourceAlpha;
        public Blend m_destination_blend   = Blend.InverseSourceAlpha;
                
        public float m_particle_period      = 0.1f;
        public float m_emmission_duration   = 1.0f;

        public float m_emmiter_life_cycle   = 1.0f;

        public bool m_loop                  = true;

        /// <summary>
        /// Disposes the effect and then clears the reference, so a second call finds null and does
        /// nothing. Later code that reads m_effect sees null instead of a disposed object.
        /// </summary>
        public void Dispose()
        {
            if (m_effect != null)
            {
                m_effect.Dispose();
                m_effect = null;
            }
        }
    }

    /// <summary>
    /// Placement of one ship. The SIDE and TYPE defaults apply only to objects built directly,
    /// because the reader replaces them.
    /// </summary>
    public class EvSpaceGameShipSettings
    {
        public Matrix WORLD_MATRIX  = Matrix.Identity;
        public string SIDE  = "player";
        public string TYPE  = "hunter"; 
    }
	
    public class EvSpaceGameShipSettingsReader : ContentTypeReader<EvSpaceGameShipSettings>
    {
        protected override EvSpaceGameShipSettings Read(ContentReader input, EvSpaceGameShipSettings existingInstance)
        {
            // Reads the matrix, then SIDE, then TYPE. Whatever strings are stored, including empty
            // ones, replace the defaults.
            EvSpaceGameShipSettings ship = new EvSpaceGameShipSettings();

            ship.WORLD_MATRIX   = input.ReadMatrix();

            ship.SIDE   = input.ReadString();
            ship.TYPE   = input.ReadString();

            return ship;
        }
    }

    /// <summary>
    /// Same shape and defaults as EvHeightMapSettings, with the matrix first and the name second.
    /// </summary>
    public class EvAsteroidSettings
    {
        public Matrix WORLD_MATRIX  = Matrix.Identity;
        public string FILE_NAME     = "";
    }

    public class EvAsteroidSettingsReader : ContentTypeReader<EvAsteroidSettings>
    {
        protected override EvAsteroidSettings Read(ContentReader input, EvAsteroidSettings existingInstance)
        {
            // The stream layout is identical to the planet and height map readers: a matrix
            // followed by a string.
            EvAsteroidSettings asteroid = new EvAsteroidSettings();

            asteroid.WORLD_MATRIX = input.ReadMatrix();
            asteroid.FILE_NAME = input.ReadString();

            return asteroid;
        }
    }
    
    /// <summary>
    /// Matches EvAsteroidSettings field for field.
    /// </summary>
    public class EvBackgroundSettings
    {
        public Matrix WORLD_MATRIX  = Matrix.Identity;
        public string FILE_NAME     = "";
    }
	
    /// <summary>
    /// Static path helpers. The Content* properties hang off the title location, while the Exe*
    /// properties hang off a fixed relative path.
    /// </summary>
    public class EvDirectories
    {
        /// <summary>
        /// Evaluated once, when the class is first used. Every Content* property builds on this
        /// cached value.
        /// </summary>
        public static readonly string s_game_directory = StorageContainer.TitleLocation;

        // Content
        public static string ContentDirectory
        {
            get
            {
                // Each property calls Path.Combine again on every read, and only the root above is
                // stored.
                return Path.Combine(s_game_directory, "Content");
            }
        }

        public static string ContentFontDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Fonts");
            }
        }

        public static string ContentTextureDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Textures");
            }
        }

        public static string ContentCurveDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Curves");
            }
        }

        public static string ContentTexture2DDirectory
        {
            get
            {
                // Chained combines nest the folders. For a title location R,
                // ContentTextureButtonsDirectory resolves to R\Content\Textures\2D\Buttons.
                return Path.Combine(ContentTextureDirectory, "2D");
            }
        }

        public static string ContentTextureButtonsDirectory
        {
            get
            {
                return Path.Combine(ContentTexture2DDirectory, "Buttons");
            }
        }

        public static string ContentTextureFlareDirectory
        {
            get
            {
                // The lower-case folder name is passed exactly as written.
                return Path.Combine(ContentTextureDirectory, "flare");
            }
        }

        public static string ContentTrackDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Tracks");
            }
        }

        public static string ContentShaderDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Shaders");
            }
        }

        public static string ContentSoundDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Sound");
            }
        }

        public static string ContentModelDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Models");
            }
        }

        public static string ContentParticlesDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "particles");
            }
        }

        public static string ContentAnimationDirectory
        {
            get
            {
                return Path.Combine(ContentModelDirectory, "Anims");
            }
        }

        // TOOL 
        public static string ExeContentDirectory
        {
            get
            {
               // A relative path resolves against the process's current directory, not the
               // executable's folder. It climbs three levels and then enters Content. Because of
               // the trailing separator, Path.Combine simply appends, so ExeContentModelDirectory
               // yields .\..\..\..\Content\Models.
               return ".\\..\\..\\..\\Content\\";

            }
        }

        public static string ExeContentModelDirectory
        {
            get
            {
                return Path.Combine(ExeContentDirectory, "Models");
            }
        }

        public static string ExeContentParticlesDirectory
        {
            get
            {
                return Path.Combine(ExeContentDirectory, "Particles");
            }
        }

        public static string ExeContentTrackDirectory
        {
            get
            {
                return Path.Combine(ExeContentDirectory, "Tracks");
            }
        }
        /// <summary>
        /// Although it sits among the tool paths, this property is rooted at the title location
        /// through ContentDirectory.
        /// </summary>
        public static string ContentSettingsDirectory
        {
            get
            {
                return Path.Combine(ContentDirectory, "Settings");
            }
        }

    }
        
    /// <summary>
    /// Lighting, sky and object placement for one scene. The ContentSerializer attributes control
    /// which elements the XNA intermediate serializer lets content omit.
    /// </summary>
    public class EvGraphicWorldSettings
    {
        public Vector3 DIRECTIONAL_COLOR = new Vector3(0.8f, 0.75f, 0.65f);
        /// <summary>
        /// Normalising −UnitZ gives (0, 0, −1), which is already unit length. The call keeps the
        /// vector normalised if the source vector is edited.
        /// </summary>
        public Vector3 DIRECTIONAL_DIRECTION = Vector3.Normalize(-Vector3.UnitZ); 

        /// <summary>
        /// Both hemisphere colours set w to 0.
        /// </summary>
        public Vector4 SKY_COLOR = new Vector4(0.35f, 0.3f, 0.25f, 0.0f);
        public Vector4 GROUND_COLOR = new Vector4(0.1f, 0.15f, 0.25f, 0.0f);
        public Vector3 HEMI_DIRECTION = Vector3.Down;
        
        public Vector3 LIGHT_POSITION = new Vector3(1000.0f, 1000.0f, 1000.0f);

        public string SKY_BOX_NAME = "";

        /// <summary>
        /// Optional means the element may be missing from serialized content. It then stays null,
        /// so consumers must check for null before use.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public EvSpaceGameShipSettings MOTHER_SHIP = null;
        [ContentSerializer(Optional = true)]
        public EvHeightMapSettings HEIGHT_MAP      = null;
        
        /// <summary>
        /// These lists are not marked Optional, so the serialized content must contain an element
        /// for each one, although that element may hold no items.
        /// </summary>
        public List<EvAsteroidSettings> ASTEROIDS_LIST              = new List<EvAsteroidSettings>();
        public List<EvBackgroundSettings> BACKGROUND_OBJECTS_LIST   = new List<EvBackgroundSettings>();
        public List<EvPlanetSettings> PLANETS_LIST                  = new List<EvPlanetSettings>();
        /// <summary>
        /// If this element is omitted, the field keeps its initialiser, an empty list, and not
        /// null.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public List<EvTurboSettings> TURBO_OBJECTS_LIST             = new List<EvTurboSettings>();
        public List<EvSpaceGameShipSettings> AI_SHIP_LIST           = new List<EvSpaceGameShipSettings>();
    }
    
    public class EvTurboSettingsReader : ContentTypeReader<EvTurboSettings>
    {
        /// <summary>
        /// Only the matrix is read; any other fields of EvTurboSettings keep whatever the
        /// constructor gives them.
        /// </summary>
        protected override EvTurboSettings Read(ContentReader input, EvTurboSettings existingInstance)
        {
            EvTurboSettings turbo       = new EvTurboSettings();

            turbo.WORLD_MATRIX = input.ReadMatrix();
 
            return turbo;
        }
    }

    public class WipeZeroSettingsReader : ContentTypeReader<WipeZeroSettings>
    {
        protected override WipeZeroSettings Read(ContentReader input, WipeZeroSettings existingInstance)
        {
            WipeZeroSettings wipezero = new WipeZeroSettings();

            // Three lists in a fixed order: races, championships, cars. Each element type needs a
            // reader that the content runtime can find.
            wipezero.m_races_info = input.ReadObject<List<RaceInfo>>();
            wipezero.m_championship_info = input.ReadObject<List<ChampionshipInfo>>();
            wipezero.m_car_info = input.ReadObject<List<CarInfo>>();

            return wipezero;
        }
    }

    /// <summary>
    /// Car handling and physics values together with reactor emitter positions.
    /// </summary>
    public class CarSettings
    {
        public string m_CarShapeFilePath;
        public float m_CarMass;
        public float m_CarMaxSpeed;
        public float m_CarAcceleration;
        public float m_CarTurningAngle;
        public float m_CarGrip;
        public float m_CarMaxThrust;
        public float m_CarBoost;
        public Vector3 m_CarEmitterReactor;
        public Vector3 m_CarEmitterReactor2;
        public string m_CarReactorSystem;
        public float m_CarFriction;
        public float m_CarRestitution;
        public Vector3 m_CarBoundingBox;
    }
    public class CarSettingsReader : ContentTypeReader<CarSettings>
    {
        protected override CarSettings Read(ContentReader input, CarSettings existingInstance)
        {
            // Uses raw reads with no object prefix. ReadSingle takes 4 bytes, ReadVector3 takes
            // three singles (12 bytes), and strings are length-prefixed. The reactor system name
            // sits between the two emitter vectors and the friction value, so its position in the
            // writer must match.
            CarSettings car_settings = new CarSettings();

            car_settings.m_CarShapeFilePath = input.ReadString();
            car_settings.m_CarMass = input.ReadSingle();
            car_settings.m_CarMaxSpeed = input.ReadSingle();
            car_settings.m_CarAcceleration = input.ReadSingle();
            car_settings.m_CarTurningAngle = input.ReadSingle();
            car_settings.m_CarGrip = input.ReadSingle();
            car_settings.m_CarMaxThrust = input.ReadSingle();
            car_settings.m_CarBoost = input.ReadSingle();
            car_settings.m_CarEmitterReactor = input.ReadVector3();
            car_settings.m_CarEmitterReactor2 = input.ReadVector3();
            car_settings.m_CarReactorSystem = input.ReadString();
            car_settings.m_CarFriction = input.ReadSingle();
            car_settings.m_CarRestitution = input.ReadSingle();
            car_settings.m_CarBoundingBox = input.ReadVector3(); 

            return car_settings;
        }
    }

    /// <summary>
    /// Laser mount points are grouped into four lists by direction, so their counts vary per ship,
    /// unlike the fixed mount fields of the other ship types.
    /// </summary>
    public class MotherShipSettings
    {
        public string m_ship_side;
        public int m_ship_life;
        public double m_ship_main_fire_cooldown;
        public List<Vector3> m_ship_up_lasers;
        public List<Vector3> m_ship_down_lasers;
        public List<Vector3> m_ship_left_lasers;
        public List<Vector3> m_ship_right_lasers;
    }

    /// <summary>
    /// Shares its leading fields, and their read order, with DestroyerSettings and CruiserSettings.
    /// </summary>
    public class HunterSettings
    {
        public string m_ship_side;
        public int m_ship_life;
        public double m_ship_mass;
        public double m_ship_thrust;
        public double m_ship_max_speed;
        public float m_ship_turning_coefficient;
        public double m_ship_main_fire_cooldown;
        public double m_ship_auxiliary_fire_cooldown;
        public int m_ship_max_rockets;
        public Vector3 m_ship_laser1;
        public Vector3 m_ship_laser2;
        public Vector3 m_ship_rocket1;
        public Vector3 m_ship_rocket2;
        public Vector3 m_ship_reactor;
        public string m_ship_reactor_particles;
        public Vector3 m_ship_inside_view;
        public Vector3 m_ship_near_view;
        public Vector3 m_ship_far_view;
        public Vector3 m_ship_zoom;
    }

    public class DestroyerSettings
    {
        public string m_ship_side;
        public int m_ship_life;
        public double m_ship_mass;
        public double m_ship_thrust;
        public double m_ship_max_speed;
        public float m_ship_turning_coefficient;
        public double m_ship_main_fire_cooldown;
        public double m_ship_auxiliary_fire_cooldown;
        public int m_ship_max_rockets;
        public Vector3 m_ship_laser;
        public Vector3 m_ship_rocket;
        public Vector3 m_ship_reactor1;
        public Vector3 m_ship_reactor2;
        public Vector3 m_ship_reactor3;
        public Vector3 m_ship_reactor4;
        public string m_ship_reactor_particles;
        public Vector3 m_ship_inside_view;
        public Vector3 m_ship_near_view;
        public Vector3 m_ship_far_view;
        public Vector3 m_ship_zoom;
    }

    public class CruiserSettings
    {
        public string m_ship_side;
        public int m_ship_life;
        public double m_ship_mass;
        public double m_ship_thrust;
        public double m_ship_max_speed;
        public float m_ship_turning_coefficient;
        public double m_ship_main_fire_cooldown;
        public double m_ship_auxiliary_fire_cooldown;
        public int m_ship_max_rockets;
        public Vector3 m_ship_main_laser;
        public Vector3 m_ship_left_laser1;
        public Vector3 m_ship_left_laser2;
        public Vector3 m_ship_left_laser3;
        public Vector3 m_ship_left_laser4;
        public Vector3 m_ship_right_laser1;
        public Vector3 m_ship_right_laser2;
        public Vector3 m_ship_right_laser3;
        public Vector3 m_ship_right_laser4;
        public Vector3 m_ship_rocket;
        public Vector3 m_ship_big_reactor;
        public Vector3 m_ship_little_reactor1;
        public Vector3 m_ship_little_reactor2;
        public string m_ship_big_reactor_trail_system;
        public string m_ship_little_reactor_trail_system;
        public Vector3 m_ship_inside_view;
        public Vector3 m_ship_near_view;
        public Vector3 m_ship_far_view;
        public Vector3 m_ship_zoom;
    }

    /// <summary>
    /// An ordered list of points. The order stored in content is the order read back.
    /// </summary>
    public class PassSettings
    {
        public List<Vector3> m_pass_points;
    }

    public class MotherShipSettingsReader : ContentTypeReader<MotherShipSettings>
    {
        protected override MotherShipSettings Read(ContentReader input, MotherShipSettings existingInstance)
        {
            MotherShipSettings mothership = new MotherShipSettings();

            // Reads side, life and main cooldown, then the four laser lists in up, down, left,
            // right order. Each list goes through ReadObject and can therefore be null.
            mothership.m_ship_side = input.ReadString();
            mothership.m_ship_life = input.ReadInt32();
            mothership.m_ship_main_fire_cooldown = input.ReadDouble();
            mothership.m_ship_up_lasers = input.ReadObject<List<Vector3>>();
            mothership.m_ship_down_lasers = input.ReadObject<List<Vector3>>();
            mothership.m_ship_left_lasers = input.ReadObject<List<Vector3>>();
            mothership.m_ship_right_lasers = input.ReadObject<List<Vector3>>();
            return mothership;
        }
    }

    public class HunterSettingsReader : ContentTypeReader<HunterSettings>
    {
        protected override HunterSettings Read(ContentReader input, HunterSettings existingInstance)
        {
            HunterSettings hunter = new HunterSettings();

            // All three fighter readers share this header: a string, then int, double, double,
            // double, single, double, double, int. After the side string the header is 4 + 3×8 + 4
            // + 2×8 + 4 = 52 bytes. The single in the middle means the writer must emit 4 bytes
            // there, not 8.
            hunter.m_ship_side = input.ReadString();
            hunter.m_ship_life = input.ReadInt32();
            hunter.m_ship_mass = input.ReadDouble();
            hunter.m_ship_thrust = input.ReadDouble();
            hunter.m_ship_max_speed = input.ReadDouble();
            hunter.m_ship_turning_coefficient = input.ReadSingle();
            hunter.m_ship_main_fire_cooldown = input.ReadDouble();
            hunter.m_ship_auxiliary_fire_cooldown = input.ReadDouble();
            hunter.m_ship_max_rockets = input.ReadInt32();
            // Five 12-byte vectors (60 bytes), then the particle name, then four camera vectors.
            hunter.m_ship_laser1 = input.ReadVector3();
            hunter.m_ship_laser2 = input.ReadVector3();
            hunter.m_ship_rocket1 = input.ReadVector3();
            hunter.m_ship_rocket2 = input.ReadVector3();
            hunter.m_ship_reactor = input.ReadVector3();
            hunter.m_ship_reactor_particles = input.ReadString();
            hunter.m_ship_inside_view = input.ReadVector3();
            hunter.m_ship_near_view = input.ReadVector3();
            hunter.m_ship_far_view = input.ReadVector3();
            hunter.m_ship_zoom = input.ReadVector3();
            return hunter;
        }
    }

    public class DestroyerSettingsReader : ContentTypeReader<DestroyerSettings>
    {
        protected override DestroyerSettings Read(ContentReader input, DestroyerSettings existingInstance)
        {
            DestroyerSettings destroyer = new DestroyerSettings();

            destroyer.m_ship_side = input.ReadString();
            destroyer.m_ship_life = input.ReadInt32();
            destroyer.m_ship_mass = input.ReadDouble();
            destroyer.m_ship_thrust = input.ReadDouble();
            destroyer.m_ship_max_speed = input.ReadDouble();
            destroyer.m_ship_turning_coefficient = input.ReadSingle();
            destroyer.m_ship_main_fire_cooldown = input.ReadDouble();
            destroyer.m_ship_auxiliary_fire_cooldown = input.ReadDouble();
            destroyer.m_ship_max_rockets = input.ReadInt32();
            // Six vectors follow the header: laser, rocket and four reactors. After them come one
            // string and the four camera vectors.
            destroyer.m_ship_laser = input.ReadVector3();
            destroyer.m_ship_rocket = input.ReadVector3();
            destroyer.m_ship_reactor1 = input.ReadVector3();
            destroyer.m_ship_reactor2 = input.ReadVector3();
            destroyer.m_ship_reactor3 = input.ReadVector3();
            destroyer.m_ship_reactor4 = input.ReadVector3();
            destroyer.m_ship_reactor_particles = input.ReadString();
            destroyer.m_ship_inside_view = input.ReadVector3();
            destroyer.m_ship_near_view = input.ReadVector3();
            destroyer.m_ship_far_view = input.ReadVector3();
            destroyer.m_ship_zoom = input.ReadVector3();
            return destroyer;
        }
    }

    public class CruiserSettingsReader : ContentTypeReader<CruiserSettings>
    {
        protected override CruiserSettings Read(ContentReader input, CruiserSettings existingInstance)
        {
            CruiserSettings cruiser = new CruiserSettings();

            cruiser.m_ship_side = input.ReadString();
            cruiser.m_ship_life = input.ReadInt32();
            cruiser.m_ship_mass = input.ReadDouble();
            cruiser.m_ship_thrust = input.ReadDouble();
            cruiser.m_ship_max_speed = input.ReadDouble();
            cruiser.m_ship_turning_coefficient = input.ReadSingle();
            cruiser.m_ship_main_fire_cooldown = input.ReadDouble();
            cruiser.m_ship_auxiliary_fire_cooldown = input.ReadDouble();
            cruiser.m_ship_max_rockets = input.ReadInt32();
            // Thirteen vectors follow the header: main laser, four left, four right, rocket, big
            // reactor and two little reactors. Two trail-system strings come after them, and then
            // the four camera vectors.
            cruiser.m_ship_main_laser = input.ReadVector3();
            cruiser.m_ship_left_laser1 = input.ReadVector3();
            cruiser.m_ship_left_laser2 = input.ReadVector3();
            cruiser.m_ship_left_laser3 = input.ReadVector3();
            cruiser.m_ship_left_laser4 = input.ReadVector3();
            cruiser.m_ship_right_laser1 = input.ReadVector3();
            cruiser.m_ship_right_laser2 = input.ReadVector3();
            cruiser.m_ship_right_laser3 = input.ReadVector3();
            cruiser.m_ship_right_laser4 = input.ReadVector3();
            cruiser.m_ship_rocket = input.ReadVector3();
            cruiser.m_ship_big_reactor = input.ReadVector3();
            cruiser.m_ship_little_reactor1 = input.ReadVector3();
            cruiser.m_ship_little_reactor2 = input.ReadVector3();
            cruiser.m_ship_big_reactor_trail_system = input.ReadString();
            cruiser.m_ship_little_reactor_trail_system = input.ReadString();
            cruiser.m_ship_inside_view = input.ReadVector3();
            cruiser.m_ship_near_view = input.ReadVector3();
            cruiser.m_ship_far_view = input.ReadVector3();
            cruiser.m_ship_zoom = input.ReadVector3();
            return cruiser;
        }
    }

    public class PassSettingsReader : ContentTypeReader<PassSettings>
    {
        protected override PassSettings Read(ContentReader input, PassSettings existingInstance)
        {
            PassSettings pass = new PassSettings();

            // The whole path is one ReadObject list, so it can be null and keeps the stored point
            // order.
            pass.m_pass_points = input.ReadObject<List<Vector3>>();

            return pass;
        }
    }
}
