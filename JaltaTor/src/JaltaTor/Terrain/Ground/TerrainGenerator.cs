/*
 * Turns terrain parameter assets into a two-sided terrain and builds the Unity child objects that
 * show and bound it. The terrain has a player archipelago starting at x = 0 and an enemy
 * archipelago after a gap, each made of stepped islands and floating platforms. Generate runs
 * CalculateTerrainData, which calls CalculateArchipelagoData once per side and CalculateIslandData
 * once per island, then passes the resulting TerrainData to CreateTerrainMesh. The mesh builders
 * share vertex, triangle, normal and uv lists by reference, pass each other indices into them, and
 * build each block as a left pass then a right pass around a centre column. Layout and decoration
 * draw from UnityEngine.Random, so repeated calls with the same assets differ; the Gizmos methods
 * redraw a stored TerrainData in the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MathExt = JaltaTor.Extensions.MathExt;
using Vector2Ext = JaltaTor.Extensions.Vector2Ext;
#pragma warning disable CS1591 //Missing XML comment for publicly visible type or member

namespace JaltaTor.Terrain.Ground
{
    /// <summary>
    /// This class is used to generate all the necessary field for terrains.
    /// 
    /// Mesh: procedurally generated based off of TerrainParameters.
    /// Colliders: generated based off of the mesh generation calculations.
    /// </summary>
    public static class TerrainGenerator
    {
        #region Constants

        /// <summary>
        /// The size of a character. Width, height are in meters.
        /// </summary>
        public static readonly Vector2 CharacterSize = new Vector2(0.7f, 1.5f);

        /// <summary>
        /// Holds the same width and height as CharacterSize; the place counting below divides by
        /// CharacterSize.x for characters and tokens alike.
        /// </summary>
        public static readonly Vector2 TokenSize = new Vector2(0.7f, 1.5f);

#pragma warning disable CS1591 //Missing XML comment for publicly visible type or member
        /// <summary>
        /// Depth offset of island and platform ground meshes: CreateGroundMesh puts them at z = -2
        /// and grass one unit further toward -z at -3, and the gizmos draw at the same depth.
        /// </summary>
        public const float MeshMargin = 2f;
        public const float ColliderMargin = 2f;
        /// <summary>
        /// Horizontal overhang of the sea beyond the terrain on each side: DisableProjectileMarginY
        /// + 5 = (4 + 11) + 5 = 20 units, so a 30-wide terrain gets a sea about 70 wide.
        /// </summary>
        public const float SeaMargin = DisableProjectileMarginY + 5f;

        public const float DisableProjectileMarginX = 0f;
        /// <summary>
        /// Extra height above the terrain for the projectile-disabling trigger: 4 + 11 = 15. The X
        /// margin is zero, so that trigger follows the terrain sides apart from its edge radius.
        /// </summary>
        public const float DisableProjectileMarginY = CameraConfinerVerticalLimit + 11f;
        
        /// <summary>
        /// Horizontal clearance of the out-of-stage trigger on each side; CalculateTerrainData also
        /// extends the generation bounds by this amount past each end.
        /// </summary>
        public const float OutOfStageMarginX = 20f;
        /// <summary>
        /// The same 15-unit vertical clearance as the projectile trigger; it also sets how tall the
        /// sea wall is.
        /// </summary>
        public const float OutOfStageMarginY = CameraConfinerVerticalLimit + 11f;
        
        /// <summary>
        /// Smallest gap allowed between the two archipelagos. The sea wall has radius 0.5 and is
        /// centred 0.5 past the players' right edge, so it covers one unit; a gap of at least one
        /// keeps the enemy archipelago clear of it.
        /// </summary>
        public const float OffsetXBehindEnemies = 1f;
        /// <summary>
        /// Edge radius of the two trigger outlines; it also pushes their corners outward and adds
        /// headroom to the camera confiner.
        /// </summary>
        public const float BoundsRadius = 4f;
        /// <summary>
        /// 4 / 8 = 0.5, the edge radius of the sea wall collider.
        /// </summary>
        public const float SeaWallRadius = BoundsRadius / 8f;
        public const float MeshSorting = 2f;
        /// <summary>
        /// Squeezes grass uv heights so the bottom row maps to 0.02 instead of 0 while the top row
        /// stays at 1.
        /// </summary>
        public const float GrassUvMultiplier = 0.98f;
        /// <summary>
        /// Feeds the two vertical margins above in this class.
        /// </summary>
        public const float CameraConfinerVerticalLimit = 4f;
        /// <summary>
        /// Width of one sea column; CreateSeaMesh rounds the sea width up to a whole number of
        /// these.
        /// </summary>
        public const float SeaSegmentLength = 0.12f;
        /// <summary>
        /// Depth of the sea mesh below y = 0, and therefore the height of its box trigger.
        /// </summary>
        public const float SeaHeight = 20f;
        /// <summary>
        /// z offset of the sea object (-4), further toward -z than the ground and grass meshes at
        /// -2 and -3.
        /// </summary>
        public const float SeaSorting = 4f;
        /// <summary>
        /// Assigned to the sea's BuoyancyEffector2D density; a fluid density of zero produces no
        /// buoyant lift.
        /// </summary>
        public const float WaterDensity = 0f;
        public const float TokenHeight = 1.5f;
#pragma warning restore CS1591 //Missing XML comment for publicly visible type or member

        #endregion //Constants

        
        /// <summary>
        /// Generates all the necessary Field for terrains based off of TerrainParameters asset.<br />
        /// If the parameters, the dimensions, the materials or the visual parameters are null, nothing will be done and you'll receive an error in the console.
        /// </summary>
        public static TerrainData Generate(TerrainParameters parameters, TerrainDimensions terrainDimensions, TerrainMaterials materials, TerrainVisualParameters visualParameters, Transform terrainTransform, int playersNumber, int enemiesNumber, int tokensNumber)
        {
            // Every input is checked before anything is calculated or any child object is touched,
            // so a failed call logs an error, leaves the existing children as they were and
            // returns null.
            if (parameters == null)
            {
                JALNERIA.LogError($"{nameof(Generate)}: {nameof(parameters)} can't be null!");
                return null;
            }

            if (terrainDimensions == null)
            {
                JALNERIA.LogError($"{nameof(Generate)}: {nameof(terrainDimensions)} can't be null!");
                return null;
            }

            if (materials == null)
            {
                JALNERIA.LogError($"{nameof(Generate)}: {nameof(materials)} can't be null!");
                return null;
            }

            if (visualParameters == null)
            {
                JALNERIA.LogError($"{nameof(Generate)}: {nameof(visualParameters)} can't be null!");
                return null;
            }

            //Calculate the terrain data
            //-------------------------
            Dimensions d = new Dimensions(terrainDimensions.FlatLength, terrainDimensions.SlopeLength, terrainDimensions.SlopeAngle, terrainDimensions.PlatformThickness);
            // The layout is computed first and the meshes are then built from this same object, so
            // the returned data matches the created geometry even though both steps consume random
            // values.
            TerrainData result = CalculateTerrainData(parameters, d, playersNumber, enemiesNumber, tokensNumber);
            
            //Generate mesh
            //-------------		
            CreateTerrainMesh(result, materials, visualParameters, terrainTransform);
            
            // The caller keeps this data; GizmosDrawTerrain can redraw it later without generating
            // again.
            return result;
        }

        /// <summary>
        /// Calculates the terrain data
        /// </summary>
        private static TerrainData CalculateTerrainData(TerrainParameters parameters, Dimensions dimensions, int playersNumber, int enemiesNumber, int tokensNumber)
        {
            #region Variables
            //Archipelago
            //-----------
            List<ArchipelagoData> archipelagoData = new List<ArchipelagoData>();
            // Players are laid out first at x = 0 with reverse set, which mirrors the order and
            // shape of their islands; their computed width then decides where the enemies start.
            ArchipelagoData archipelagoPlayers = CalculateArchipelagoData(parameters.GetArchipelagoPlayers(), dimensions, 0f, true, playersNumber, tokensNumber);

            // The configured distance is clamped rather than rejected: anything under
            // OffsetXBehindEnemies (1) is raised to 1 with a warning, so a configured 0.4 becomes
            // 1.
            float opponentDistance = parameters.GetOpponentDistance();
            if (opponentDistance < OffsetXBehindEnemies)
            {
                Debug.LogWarning($"Opponent distance must be at least {OffsetXBehindEnemies} due to sea wall!");
                opponentDistance = OffsetXBehindEnemies;
            }

            // The enemy start is the players' right extent (PivotOffset + LocalPosition + Size.x)
            // plus the gap. Example: if the players' extent ends at 12 and the gap is 3, the
            // enemies are asked to start at 15, which CalculateArchipelagoData treats as the left
            // edge of their content.
            ArchipelagoData archipelagoEnemies = CalculateArchipelagoData(parameters.GetArchipelagoEnemies(), dimensions, archipelagoPlayers.PivotOffset + archipelagoPlayers.LocalPosition + archipelagoPlayers.Size.x + opponentDistance/*Must be greater than OffsetXBehindEnemies, due to sea wall*/, false, enemiesNumber, tokensNumber);

            // The list is filled players first, enemies second, and handed to TerrainData in that
            // order.
            archipelagoData.Add(archipelagoPlayers);
            archipelagoData.Add(archipelagoEnemies);

            //Bounds
            //------
            float boundsMinX = -archipelagoPlayers.Size.x/2;
            // Width runs from 0 to the enemies' right extent; height is the taller of the two
            // archipelagos. Example: enemies ending at 30 with archipelago heights 4 and 6 give a
            // size of (30, 6).
            Vector2 boundsSize = new Vector2(archipelagoEnemies.PivotOffset + archipelagoEnemies.LocalPosition + archipelagoEnemies.Size.x, Mathf.Max(archipelagoPlayers.Size.y, archipelagoEnemies.Size.y));

            // Generation bounds reach OutOfStageMarginX (20) past the play bounds. With players 10
            // wide, boundsMinX is -5, so generation starts at -25.
            float generationBoundsMinX = boundsMinX - OutOfStageMarginX;
            
            //Fish positions
            //--------------
            List<Vector3> fishPositions = new List<Vector3>();
            // The count is the whole metres between the players' width and the enemies' start,
            // minus one. Example: width 10 and enemies starting at 14.6 give floor(4.6) - 1 = 3
            // fish; a negative count skips the loop.
            int fishNumber = Mathf.FloorToInt((archipelagoEnemies.LocalPosition + archipelagoEnemies.PivotOffset - archipelagoPlayers.Size.x)) - 1; //A fish is placed every meter.
            for (int i = 0; i < fishNumber; i++)
            {
                // Fish are one unit apart, the first one unit after players.Size.x + boundsMinX,
                // and two units below y = 0. With width 10 and boundsMinX = -5 the three fish
                // above sit at x = 6, 7 and 8.
                Vector3 pos = Vector3.right * (archipelagoPlayers.Size.x + ((i + 1) * 1) + boundsMinX) - Vector3.up * 2f;
                pos -= Vector3.forward * 5f; //Set far from other elements for a design reason.
                
                fishPositions.Add(pos);
            }
            #endregion //Variables

            // The generation maximum is the minimum plus the width plus 40, i.e. 20 past each
            // side. Example: minimum -25 and width 30 give 45.
            return new TerrainData(dimensions, archipelagoData.ToArray(), boundsMinX, boundsSize, generationBoundsMinX, generationBoundsMinX + boundsSize.x + (OutOfStageMarginX* 2), fishPositions.ToArray());
        }

        /// <summary>
        /// Calculates the archipelago's data.
        /// </summary>
        /// <param name="parameters">The parameters that will be used for generation.</param>
        /// <param name="dimensions">The dimensions of the whole terrain.</param>
        /// <param name="localPosition">The local position on the X axis of the archipelago in the terrain.</param>
        /// <param name="reverse">Reverse the archipelago parameters?</param>
        /// <param name="charactersNumber">The number of characters you want to spawn in the generated terrain.</param>
        /// <param name="tokensNumber">The number of tokens you want to spawn in the generated terrain.</param>
        private static ArchipelagoData CalculateArchipelagoData(ArchipelagoParameters parameters, Dimensions dimensions, float localPosition, bool reverse, int charactersNumber, int tokensNumber)
        {
            #region Variables
            //General
            //-------
            int archipelagoCharacterPlacesAvailable = 0;

            //Platforms
            //---------
            int platformNumber = parameters.GetPlatformNumber();

            // Platform widths are measured before the islands because their place counts seed
            // archipelagoCharacterPlacesAvailable, which the last island uses to decide whether it
            // needs extra flats.
            int[] platformLength = new int[platformNumber];
            float[] platformWidth = new float[platformNumber];

            for (int i = 0; i < platformNumber; i++)
            {
                int length = parameters.GetPlatformLength(i);
                // A length under 1 is raised to 1, so every platform has at least one flat cell.
                if (length < 1)
                {
                    length = 1;
                }

                platformLength[i] = length;
                // Example: length 3 with FlatWidth 1 gives width 3 and floor(3 / 0.7) = 4
                // character places.
                platformWidth[i] = length * dimensions.FlatWidth;
                archipelagoCharacterPlacesAvailable += Mathf.FloorToInt(platformWidth[i] / CharacterSize.x);
            }

            //Islands
            //-------
            int islandNumber = parameters.GetIslandNumber();
            
            IslandData[] islandData = new IslandData[islandNumber];

            // Bounds start at 0 because the first island sits at x = 0; only platforms can push
            // boundsMinX below 0, while both island and platform heights can raise boundsMaxY.
            float boundsMaxY = 0f;
            float boundsMinX = 0f;
            for (int i = 0; i < islandNumber; i++)
            {
                float localPositionIsland = 0f;
                if (i > 0)
                {
                    // Each island starts where the previous one ends plus a gap. The gap index
                    // counts from the far end when reverse is set: with 3 islands, islands 1 and 2
                    // use gaps 0 and 1 normally but gaps 1 and 0 when reversed, mirroring the gap
                    // sequence.
                    localPositionIsland = islandData[i - 1].LocalPosition + islandData[i - 1].Size.x + parameters.GetIslandDistance(!reverse ? i - 1 : (islandNumber-i-1));
                }

                // The running place count, platforms plus earlier islands, lets
                // CalculateIslandData pad the last island until the archipelago can hold
                // charactersNumber + tokensNumber.
                IslandData data = CalculateIslandData(parameters, dimensions, localPositionIsland, reverse, i, islandNumber, charactersNumber, tokensNumber, archipelagoCharacterPlacesAvailable);
                
                islandData[i] = data;
                if (data.Size.y > boundsMaxY)
                {
                    boundsMaxY = data.Size.y;
                }

                // Accumulated after each island so the next call sees everything placed so far.
                archipelagoCharacterPlacesAvailable += data.CharacterPlacesAvailable;
            }

            // The last island's end is the starting right bound, so at least one island is
            // required; with none, this index is out of range.
            float boundsMaxX = islandData[islandData.Length - 1].LocalPosition + islandData[islandData.Length - 1].Size.x; //Using the last island data.
            // boundsMinX is still 0 here, so this is the span of the islands, which bounds where
            // procedural platforms are placed.
            float islandsSizeX = boundsMaxX - boundsMinX;

            //Platforms (again)
            //-----------------

            //Cliff distance
            float platformMaxCliffDistance = 0;
            // One cliff distance is drawn per archipelago and shared by all its platforms; it
            // stays 0 for handmade parameters.
            ArchipelagoProceduralParameters proceduralParameters = parameters as ArchipelagoProceduralParameters;
            if (proceduralParameters != null)
            {
                platformMaxCliffDistance = proceduralParameters.PlatformMaxCliffDistance.RandomValue;
            }

            PlatformData[] platformData = new PlatformData[platformNumber];
            for (int i = 0; i < platformNumber; i++)
            {
                float platformX;
                if (parameters is ArchipelagoProceduralParameters)
                {
                    // The centre is drawn within the islands' width, widened by the allowed
                    // cliff overhang on each side. Subtracting half the width then turns it into
                    // the left corner.
                    platformX = UnityEngine.Random.Range(-platformMaxCliffDistance + platformWidth[i] / 2f, islandsSizeX + platformMaxCliffDistance - platformWidth[i] / 2f) - platformWidth[i] / 2f; //The /2f is due to local position, the local position is the left corner of the platform.
                }
                else if (parameters is ArchipelagoHandmadeParameters archipelagoHandmadeParameters)
                {
                    // Handmade platforms use their stored left-corner position unchanged, and no
                    // stacking height is added to them below.
                    platformX = archipelagoHandmadeParameters.GetPlatformPosition(i);
                }
                else
                {
                    // Parameters that are neither procedural nor handmade throw here and abort
                    // generation.
                    throw new NotSupportedException();
                }

                float platformXEnd = platformX + platformWidth[i];
                // The stored height includes the platform thickness, so it marks the top surface;
                // the platform mesh reaches one thickness below it.
                float platformHeight = parameters.GetPlatformHeight(i) + dimensions.PlatformThickness;

                if (parameters is ArchipelagoProceduralParameters archipelagoProceduralParameters)
                {
                    // Procedural platforms are lifted above the tallest island or earlier platform
                    // found in their span, widened by PlatformMinSideBySide on both sides. Only
                    // platforms with a lower index are in platformData yet, so later platforms
                    // stack over earlier ones and never the reverse.
                    platformHeight += ArchipelagoData.GetMaxHeightBetweenPositions(islandData, platformData, platformX - archipelagoProceduralParameters.PlatformMinSideBySide, platformXEnd + archipelagoProceduralParameters.PlatformMinSideBySide, true);
                }

                // Arguments are the cell count, left corner, size (width, thickness) and top
                // height.
                PlatformData data = new PlatformData(platformLength[i], platformX, new Vector2(platformWidth[i], dimensions.PlatformThickness), platformHeight);

                platformData[i] = data;
                if (data.Height > boundsMaxY)
                {
                    boundsMaxY = data.Height;
                }

                // Bounds grow to include platforms overhanging either end of the islands, which
                // the procedural range allows by up to the cliff distance.
                if (platformX < boundsMinX)
                {
                    boundsMinX = platformX;
                }

                if (platformXEnd > boundsMaxX)
                {
                    boundsMaxX = platformXEnd;
                }
            }
            #endregion

            // Content is shifted by -boundsMinX so its leftmost point lands on the requested
            // localPosition, and boundsMinX travels with it. Example: a platform overhanging to
            // -1.5 with localPosition 0 passes 1.5 and -1.5, and the width is boundsMaxX + 1.5.
            return new ArchipelagoData(islandData, platformData, localPosition - boundsMinX, boundsMinX, new Vector2(boundsMaxX - boundsMinX, boundsMaxY));
        }
        

        /// <summary>
        /// Calculates island data.
        /// </summary>
        /// <param name="parameters">The parameters that will be used for generation.</param>
        /// <param name="dimensions">The dimensions of the whole terrain.</param>
        /// <param name="localPosition">The local position on the X axis of this island in the terrain. You must calculate with previous islands!</param>
        /// <param name="reverse">Reverse the archipelago parameters?</param>
        /// <param name="islandIndex">The index of this island (Between 0 and islandNumber)</param>
        /// <param name="islandNumber">The total number of islands in this archipelago.</param>
        /// <param name="charactersNumber">The number of characters you want to spawn in the generated terrain.</param>
        /// <param name="tokenNumber">The number of tokens you want to spawn in the generated terrain.</param>
        /// <param name="archipelagoCharacterPlacesAvailable">The number of available places for objects.</param>
        private static IslandData CalculateIslandData(ArchipelagoParameters parameters, Dimensions dimensions, float localPosition, bool reverse, int islandIndex, int islandNumber, int charactersNumber, int tokenNumber, int archipelagoCharacterPlacesAvailable)
        {
            #region Variables
            //General
            //-------
            List<SlopeType> terrain = new List<SlopeType>();

            //Shape
            //-----
            if (parameters is ArchipelagoProceduralParameters proceduralParameters)
            {
                //Island width and height
                //-----------------------
                float percentIslandIndex = (islandIndex * (1f / islandNumber)) + (1f / islandNumber / 2f);//Between 0 and 1

                // percentIslandIndex, computed above, is the centre of this island's slot in 0..1:
                // with 4 islands, index 1 gives 0.25 + 0.125 = 0.375. Reversal turns it into
                // 0.625, so the curves are sampled in mirrored order.
                if (reverse)
                {
                    percentIslandIndex = 1f - percentIslandIndex;
                }

                // A missing curve means full size; curve values are clamped to 0..1, so a curve
                // can only shrink the random width.
                float percentIslandWidth = ((proceduralParameters.IslandWidthCurve == null) ? 1 : Mathf.Clamp01(proceduralParameters.IslandWidthCurve.Evaluate(percentIslandIndex))); //Between 0 and 1
                // Example: a random width of 5.6 at curve value 0.5 floors to 2 flat cells.
                int islandWidth = Mathf.FloorToInt(proceduralParameters.IslandWidth.RandomValue * percentIslandWidth);

                // Each procedural island keeps at least one flat cell, which the padding loop
                // below and the mesh builder depend on.
                if (islandWidth < 1)
                {
                    islandWidth = 1;
                }

                float percentIslandHeight = ((proceduralParameters.IslandHeightCurve == null) ? 1 : Mathf.Clamp01(proceduralParameters.IslandHeightCurve.Evaluate(percentIslandIndex))); //Between 0 and 1
                // Height is the number of up steps and, equally, of down steps; 0 gives a plain
                // plateau between the wrapping slopes added later.
                int islandHeight = Mathf.FloorToInt(proceduralParameters.IslandHeight.RandomValue * percentIslandHeight);

                if (islandHeight < 0)
                {
                    islandHeight = 0;
                }

                //Create islands
                //--------------
                //Add flat
                for (int i = 0; i < islandWidth; i++)
                {
                    terrain.Add(SlopeType.Flat);
                }

                //Add Slope up
                for (int i = 0; i < islandHeight; i++)
                {
                    // Range with int bounds excludes the upper bound, so each up step goes in
                    // front of an existing cell and never after the last flat; the list therefore
                    // still ends in a flat before the descent is appended.
                    int randomIndex = UnityEngine.Random.Range(0, terrain.Count);
                    terrain.Insert(randomIndex, SlopeType.SlopeUp);
                }

                //Add slope down
                for (int i = 0; i < islandHeight; i++)
                {
                    // All down steps go at the very end, so the island climbs in scattered steps
                    // and descends in one run; the equal counts bring it back to the base level.
                    terrain.Insert(terrain.Count, SlopeType.SlopeDown);
                }
            }
            else
            {
                //Island width and height
                //-----------------------
                if (parameters is ArchipelagoHandmadeParameters archipelagoHandmadeParameters)
                {
                    // Handmade islands are read from the far end when reversed, mirroring the
                    // island order the same way the gaps are mirrored.
                    int islandIndex2 = (!reverse ? islandIndex : (islandNumber - islandIndex - 1));
                    
                    //Create islands
                    //--------------
                    IslandHandmadeParameters islandparameters = archipelagoHandmadeParameters.GetIslandParameters(islandIndex2);
                    // A null entry stops generation through Check, reporting the one-based island
                    // number and the asset name.
                    Check.IsTrue(islandparameters != null, $"The island parameters {islandIndex2 + 1} in the asset \"{archipelagoHandmadeParameters.name}\" is null!");
                    
                    // CheckError yields a description of the problem; any non-empty result crashes
                    // generation with that text appended.
                    string errorIsland = islandparameters.CheckError();
                    if (!string.IsNullOrEmpty(errorIsland))
                    {
                        Check.Crash($"The island parameters {islandIndex2 + 1} in the asset \"{archipelagoHandmadeParameters.name}\" is incorrect!" + errorIsland);
                    }

                    // The handmade shape is copied as given; the wrapping slopes below are the
                    // only cells added to it.
                    terrain.AddRange(islandparameters.Shape);
                }
            }
            
            //Add islands slopes
            //------------------
            terrain.Insert(0, SlopeType.SlopeUp);
            // Every island of either kind is wrapped in one SlopeUp and one SlopeDown so it rises
            // from the base and returns to it; in procedural shapes these join neighbouring steps
            // into longer slope runs.
            terrain.Add(SlopeType.SlopeDown);

            //Character places
            //----------------
            int islandCharacterPlacesAvailable = CalculateIslandCharacterPlacesAvailable(terrain, dimensions);

            // Only the last island is padded, once all earlier islands and the platforms have been
            // counted.
            if (islandIndex == islandNumber - 1)
            {
                while (archipelagoCharacterPlacesAvailable + islandCharacterPlacesAvailable < charactersNumber + tokenNumber) //Add extra flats to the last island to have enough space for every character.
                {
                    // New flats go between the first and last flat, with the last excluded, so
                    // they widen or split existing runs and never land on the wrapping slopes.
                    // When there is a single flat both bounds are equal, Range returns that index
                    // and the flat is inserted before it. Example with FlatWidth 1: a 3-cell run
                    // (4 places) becomes 4 cells (5 places).
                    int randomIndex = UnityEngine.Random.Range(GetFirstFlatIndex(terrain), GetLastFlatIndex(terrain));
                    terrain.Insert(randomIndex, SlopeType.Flat);

                    // The count is recomputed from scratch on each pass because one extra flat can
                    // add zero, one or more places depending on the run it joins.
                    islandCharacterPlacesAvailable = CalculateIslandCharacterPlacesAvailable(terrain, dimensions);
                }
            }

            //Reverse terrain?
            //----------------
            if (reverse)
            {
                // Reversing alone would leave each step pointing the wrong way, so up and down are
                // swapped as well, which makes the list a horizontal mirror of the original.
                terrain.Reverse();

                for (int i = 0; i < terrain.Count; i++)
                {
                    if (terrain[i] == SlopeType.SlopeUp)
                    {
                        terrain[i] = SlopeType.SlopeDown;
                    }
                    else if (terrain[i] == SlopeType.SlopeDown)
                    {
                        terrain[i] = SlopeType.SlopeUp;
                    }
                }
            }

            //Get edges
            //---------
            List<EdgeData> edgesData = new List<EdgeData>();

            SlopeType refValue = terrain[0]; //Reference 
            int edgeLength = 1;
            int edgeHeight = 0; //2 edges can't be the same type and have the same height. So when slope select up, height increase and after the edge is created, this is reverted 
            float pointDistance = 0f;
            // The loop runs one index past the end so the else branch can flush the last run.
            // Equal neighbouring cells collapse into one edge: U U F F D D becomes three edges of
            // length 2.
            for (int j = 1; j < terrain.Count + 1; j++)
            {
                if (j < terrain.Count && refValue == terrain[j])
                {
                    edgeLength++;
                }
                else //Different SlopeType or it's the end of the list.
                {
                    float sizeX;
                    // An up run raises edgeHeight before its edge is stored and a down run lowers
                    // it afterwards, so both kinds of slope edge record their top level and flats
                    // record their own. In U U F F D D all three edges get level 2.
                    if (refValue == SlopeType.SlopeUp)
                    {
                        edgeHeight += edgeLength;
                        sizeX = edgeLength * dimensions.SlopeWidth;
                    }
                    else if (refValue == SlopeType.SlopeDown)
                    {
                        sizeX = edgeLength * dimensions.SlopeWidth;
                    }
                    else
                    {
                        sizeX = edgeLength * dimensions.FlatWidth;
                    }

                    // Arguments are the type, run length, (index of the run's first cell, level),
                    // size (width, and rise or 0 for flats) and the run's left offset with its
                    // height in world units. For U U F F D D with SlopeWidth s, FlatWidth f and
                    // SlopeHeight h, the flat edge gets index 2, size (2f, 0) and offset (2s, 2h).
                    EdgeData edgeData = new EdgeData(refValue, edgeLength, new Vector2Int(j - edgeLength, edgeHeight), new Vector2(sizeX, refValue == SlopeType.Flat ? 0f : (edgeLength * dimensions.SlopeHeight)), new Vector2(pointDistance, edgeHeight * dimensions.SlopeHeight));

                    if (refValue == SlopeType.SlopeDown)
                    {
                        edgeHeight -= edgeLength;
                    }

                    edgesData.Add(edgeData);

                    // pointDistance sums real widths, so each edge's x offset is the total width
                    // of all earlier runs.
                    pointDistance += sizeX;
                    // At the end of the list there is no next cell to start a new run from.
                    if (j < terrain.Count)
                    {
                        refValue = terrain[j];
                        edgeLength = 1;
                    }
                }
            }

            //Calculate bounds
            //---------------
            int boundsMinY = 0;
            // The loop below sums the width of every cell into boundsMinX and keeps the highest
            // running level in boundsMinY, which together give the island's size. For U U F F D D
            // the result is (4s + 2f, 2h).
            float boundsMinX = 0f;

            int boundsYCalculation = 0;
            for (int i = 0; i < terrain.Count; i++)
            {
                if (terrain[i] == SlopeType.SlopeUp)
                {
                    boundsYCalculation++;
                    boundsMinX += dimensions.SlopeWidth;
                }
                else if (terrain[i] == SlopeType.SlopeDown)
                {
                    boundsYCalculation--;
                    boundsMinX += dimensions.SlopeWidth;
                }
                else
                {
                    boundsMinX += dimensions.FlatWidth;
                }

                if (boundsYCalculation > boundsMinY)
                {
                    boundsMinY = boundsYCalculation;
                }
            }
            #endregion

            // Size is (total width, highest level × SlopeHeight); the place count includes any
            // padding flats.
            return new IslandData(edgesData.ToArray(), localPosition, new Vector2(boundsMinX, boundsMinY * dimensions.SlopeHeight), islandCharacterPlacesAvailable);
        }
        
        /// <summary>
        /// Calculates the number of available places for an object.
        /// </summary>
        private static int CalculateIslandCharacterPlacesAvailable(List<SlopeType> terrain, Dimensions dimensions)
        {
            // Each run of neighbouring flats is counted when the next non-flat cell ends it;
            // island lists end with SlopeDown, so the last run is counted too. Example with
            // FlatWidth 1: U F F F D F F D gives floor(3 / 0.7) + floor(2 / 0.7) = 4 + 2 = 6.
            int islandCharacterPlacesAvailable = 0;
            int flatCombo = 0;
            for (int i = 0; i < terrain.Count; i++)
            {
                if (terrain[i] != SlopeType.Flat) //Fixed spots are possible
                {
                    islandCharacterPlacesAvailable += Mathf.FloorToInt((flatCombo * dimensions.FlatWidth) / CharacterSize.x); //Round the number in order to have the number of available slots. Up to 1
                    flatCombo = 0;
                }
                else //Contigous flat
                {
                    flatCombo++;
                }
            }

            return islandCharacterPlacesAvailable;
        }

        /// <summary>
        /// Go from left to right. Get the first flat index.
        /// </summary>
        private static int GetFirstFlatIndex(List<SlopeType> terrain)
        {
            // Scans from the left; a list without any flat crashes through Check, which only a
            // handmade shape without flats can reach from the padding loop.
            for (int i = 0; i < terrain.Count; i++)
            {
                if (terrain[i] == SlopeType.Flat)
                {
                    return i;
                }
            }

            Check.Crash("Impossible case");
            return -1;
        }

        /// <summary>
        /// Go from right to left. Get the last flat index.
        /// </summary>
        private static int GetLastFlatIndex(List<SlopeType> terrain)
        {
            // Scans from the right; the padding loop uses this as the exclusive upper bound of
            // Range, so the last flat itself is never an insertion point.
            for (int i = terrain.Count - 1; i >= 0; i--)
            {
                if (terrain[i] == SlopeType.Flat)
                {
                    return i;
                }
            }
            
            Check.Crash("Impossible case");
            return -1;
        }
        
        
        /// <summary>
        /// Generate the terrain.
        /// </summary>
        /// <param name="terrainData">The terrain data to generate</param>
        private static void CreateTerrainMesh(TerrainData terrainData, TerrainMaterials materials, TerrainVisualParameters visualParameters, Transform terrainTransform)
        {
            #region Variables and checks
            // Generate never passes null here, because CalculateTerrainData returns a new object
            // in every path.
            if (terrainData == null)
            {
                JALNERIA.LogError($"{nameof(CreateTerrainMesh)}: {nameof(terrainData)} can't be null!");
                return;
            }
            #endregion //Variables and checks

            {
                // The previous Meshes child is renamed before it is destroyed: in play mode
                // Destroy is deferred to the end of the frame, and the new name keeps a later
                // Find("Meshes") from returning the dying object. Edit mode removes it
                // immediately.
                Transform meshesParentOld = terrainTransform.Find("Meshes");
                if (meshesParentOld != null)
                {
                    meshesParentOld.name = "OldMeshes";
                    if(EditorExt.IsPlaying)
                    {
                        UnityEngine.MonoBehaviour.Destroy(meshesParentOld.gameObject);
                    }
                    else
                    {
                        UnityEngine.MonoBehaviour.DestroyImmediate(meshesParentOld.gameObject);
                    }
                }

                // A brand-new parent is made on every call, so all island and platform objects
                // beneath it are rebuilt, unlike the triggers below, which are found and reused.
                Transform meshesParent = CreateChild("Meshes", terrainTransform);
                // The parent is offset by the terrain's LocalPosition, so archipelago, island and
                // platform positions inside it stay relative to the layout's origin.
                meshesParent.SetLocalPositionX(terrainData.LocalPosition);

                CreateArchipelagoMesh(terrainData.ArchipelagoPlayers, materials, visualParameters, terrainData.Dimensions, "Players", meshesParent);
                CreateArchipelagoMesh(terrainData.ArchipelagoEnemies, materials, visualParameters, terrainData.Dimensions, "Enemies", meshesParent);
                
                // The sea is parented to terrainTransform, not to the Meshes object, so it
                // survives the destroy above and GetOrCreateChild updates it in place.
                CreateSeaMesh(terrainData, materials, visualParameters, terrainTransform);
            }

            //Out of bounds
            //-------------
            {
                // The projectile trigger is a closed five-point outline (bottom-left, top-left,
                // top-right, bottom-right, then back to the start) thickened by an edge radius of
                // 4. Example with LocalPosition -5 and Size (30, 6): x runs from -9 to 30 and y
                // from -4 to 6 + 15 + 4 = 25; the right side gets one extra unit.
                float disableProjectileY = terrainData.Size.y + DisableProjectileMarginY + BoundsRadius;
                Vector2[] points = new Vector2[5];
                points[0] = new Vector2(terrainData.LocalPosition - BoundsRadius - DisableProjectileMarginX, -BoundsRadius);
                points[4] = points[0];
                points[3] = new Vector2(terrainData.LocalPosition + terrainData.Size.x + BoundsRadius + DisableProjectileMarginX + 1f, -BoundsRadius);
                points[1] = new Vector2(points[0].x, disableProjectileY);
                points[2] = new Vector2(points[3].x, disableProjectileY);

                Transform disableProjectile = GetOrCreateChild("DisableProjectile", terrainTransform);
                // NameToLayer looks the name up in the project's layer settings and returns -1
                // when it is not defined.
                disableProjectile.gameObject.layer = LayerMask.NameToLayer("DisableProjectile");

                EdgeCollider2D edgeCollider2D = disableProjectile.GetComponent<EdgeCollider2D>();
                if (edgeCollider2D == null)
                {
                    edgeCollider2D = disableProjectile.gameObject.AddComponent<EdgeCollider2D>();
                }

                // Assigning points replaces the whole outline, so regenerating updates the reused
                // collider instead of adding a second shape.
                edgeCollider2D.points = points;
                edgeCollider2D.edgeRadius = BoundsRadius;
                edgeCollider2D.isTrigger = true;
            }
            //----------
            {
                // Same outline as the projectile trigger, but 20 units wider on each side and 2
                // lower at the bottom. With LocalPosition -5 and Size (30, 6): x from -29 to 49
                // and y from -6 to 25.
                float outOfStageY = terrainData.Size.y + OutOfStageMarginY + BoundsRadius;

                Vector2[] points = new Vector2[5];
                points[0] = new Vector2(terrainData.LocalPosition - BoundsRadius - OutOfStageMarginX, -BoundsRadius - 2f);
                points[4] = points[0];
                points[3] = new Vector2(terrainData.LocalPosition + terrainData.Size.x + BoundsRadius + OutOfStageMarginX, -BoundsRadius - 2f);
                points[1] = new Vector2(points[0].x, outOfStageY);
                points[2] = new Vector2(points[3].x, outOfStageY);

                Transform outOfFieldParent = GetOrCreateChild("OutOfStage", terrainTransform);
                outOfFieldParent.gameObject.layer = LayerMask.NameToLayer("OutOfStage");

                // The trigger behaviour is added once; later calls find this object again and keep
                // the existing component.
                if (outOfFieldParent.gameObject.GetComponent<DestructiveOutOfFieldTrigger>() == null)
                {
                    outOfFieldParent.gameObject.AddComponent<DestructiveOutOfFieldTrigger>();
                }

                EdgeCollider2D edgeCollider2D = outOfFieldParent.GetComponent<EdgeCollider2D>();
                if (edgeCollider2D == null)
                {
                    edgeCollider2D = outOfFieldParent.gameObject.AddComponent<EdgeCollider2D>();
                }
                edgeCollider2D.points = points;
                edgeCollider2D.edgeRadius = BoundsRadius;
                edgeCollider2D.isTrigger = true;
            }

            //Used for camera
            //---------------
            {
                // The confiner is a rectangle from the terrain's base to its top plus
                // BoundsRadius, with no side margin, in the order bottom-left, top-left,
                // top-right, bottom-right. Example: LocalPosition -5 and Size (30, 6) give corners
                // (-5, 0) and (25, 10).
                Vector2[] points = new Vector2[4];
                points[0] = new Vector2(terrainData.LocalPosition, 0f);
                points[2] = new Vector2(terrainData.LocalPosition + terrainData.Size.x, terrainData.Size.y + BoundsRadius);
                points[1] = new Vector2(points[0].x, points[2].y);
                points[3] = new Vector2(points[2].x, points[0].y);

                Transform objectParent = GetOrCreateChild("CameraConfiner", terrainTransform);
                objectParent.gameObject.layer = LayerMask.NameToLayer("Default");

                PolygonCollider2D polygonCollider2D = objectParent.GetComponent<PolygonCollider2D>();
                if (polygonCollider2D == null)
                {
                    polygonCollider2D = objectParent.gameObject.AddComponent<PolygonCollider2D>();
                }

                // SetPath(0) overwrites the first path, which replaces the default shape a new
                // PolygonCollider2D starts with.
                polygonCollider2D.SetPath(0, points);
                polygonCollider2D.isTrigger = true;
            }

            //Draw a wall before the player 3.
            {
                Vector2[] points = new Vector2[2];
                // The wall line is centred SeaWallRadius (0.5) past the players' right extent, so
                // with its 0.5 edge radius the inner face touches that edge and the outer face
                // ends one unit out, the minimum gap enforced for the enemies. It reaches from y 0
                // up to the out-of-stage top.
                points[0] = new Vector2(terrainData.LocalPosition + terrainData.ArchipelagoPlayers.LocalPosition + terrainData.ArchipelagoPlayers.PivotOffset + terrainData.ArchipelagoPlayers.Size.x + SeaWallRadius, 0f);
                points[1] = new Vector2(points[0].x, terrainData.Size.y + OutOfStageMarginY + BoundsRadius);

                Transform seaWall = GetOrCreateChild("SeaWall", terrainTransform);
                seaWall.gameObject.layer = LayerMask.NameToLayer("SeaWall");

                EdgeCollider2D edgeCollider2D = seaWall.GetComponent<EdgeCollider2D>();
                if (edgeCollider2D == null)
                {
                    edgeCollider2D = seaWall.gameObject.AddComponent<EdgeCollider2D>();
                }

                edgeCollider2D.points = points;
                // isTrigger is never set here, so on a new collider it stays solid and blocks
                // bodies, unlike the other outlines.
                edgeCollider2D.edgeRadius = SeaWallRadius;
            }
        }

        /// <summary>
        /// Create an archipelago mesh and colliders
        /// </summary>
        private static void CreateArchipelagoMesh(ArchipelagoData archipelagoData, TerrainMaterials materials, TerrainVisualParameters visualParameters, Dimensions d, string transformName, Transform meshesParent)
        {
            //Create parent
            Transform archipelagoParent = CreateChild("Archipelago" + transformName, meshesParent);
            archipelagoParent.SetParent(meshesParent);
            // Offsets every island and platform by the archipelago's LocalPosition, so their own
            // positions stay relative to the archipelago.
            archipelagoParent.SetLocalPositionX(archipelagoData.LocalPosition);

            //Create island mesh
            for (int islandIndex = 0; islandIndex < archipelagoData.IslandData.Length; islandIndex++)
            {
                // Children are named Island0, Island1 and so on, then Platform0 and onward, each
                // under this fresh archipelago parent.
                CreateIslandMesh(archipelagoData.IslandData[islandIndex], materials, visualParameters, d, islandIndex, archipelagoParent);
            }

            //Create platform mesh
            for (int platformIndex = 0; platformIndex < archipelagoData.PlatformData.Length; platformIndex++)
            {
                CreatePlatformMesh(archipelagoData.PlatformData[platformIndex], materials, visualParameters, d, platformIndex, archipelagoParent);
            }
        }

        /// <summary>
        /// Create a platform collider and mesh.
        /// </summary>
        private static void CreatePlatformMesh(PlatformData platformData, TerrainMaterials materials, TerrainVisualParameters vParam, Dimensions d, int platformIndex, Transform archipelagoParent)
        {
            //Create parent
            Transform islandParent = CreateChild("Platform" + platformIndex, archipelagoParent);
            islandParent.SetParent(archipelagoParent);
            // The platform object sits at its left corner and at Height, its top surface, so
            // locally the mesh spans x from 0 to the width and y from minus the thickness to 0.
            islandParent.SetLocalPositionX(platformData.LocalPosition);
            islandParent.SetLocalPositionY(platformData.Height);

            #region Lists
            //Ground mesh
            //-----------
            List<Vector3> groundVertices = new List<Vector3>();
            List<int> groundTriangles = new List<int>();
            List<Vector3> groundNormals = new List<Vector3>();

            //Grass mesh
            //----------
            List<Vector3> grassVertices = new List<Vector3>();
            List<int> grassTriangles = new List<int>();
            List<Vector3> grassNormals2 = new List<Vector3>();
            List<Vector2> grassUv = new List<Vector2>();
            #endregion

            #region Points
            //Flat
            //----
            //Point A and B
            groundVertices.Add(Vector3.right * (platformData.Size.x / 2f));
            // Point1 and point2 are the top and bottom of the centre column at half the width;
            // both mesh halves connect to them, which joins the left and right parts.
            int point1 = groundVertices.Count - 1;
            groundNormals.Add(Vector3.zero);

            groundVertices.Add(groundVertices[point1] - Vector3.up * platformData.Size.y);
            int point2 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.right);

            //Grass
            //-----
            grassVertices.Add(groundVertices[point1] + Vector3.up * vParam.GrassOffset.y);

            // Grass uses separate lists; its centre column starts GrassOffset.y above the ground
            // top and drops by GrassSize, with uv y 1 at the top and 0 at the bottom.
            int point4 = grassVertices.Count - 1;
            grassNormals2.Add(Vector3.zero);

            grassUv.Add(Vector2.up);

            //End
            //---
            grassVertices.Add(grassVertices[point4] - Vector3.up * vParam.GrassSize);
            int point5 = grassVertices.Count - 1;
            grassNormals2.Add(-Vector3.right);

            grassUv.Add(Vector2.zero);
            #endregion

            // Left is built before right, as the part builder requires, and both passes index the
            // shared centre vertices.
            CreatePlatformMeshPart(groundVertices, groundTriangles, groundNormals, grassVertices, grassTriangles, grassNormals2, grassUv, point1, point2, point4, point5, 
                platformData, vParam, true);

            CreatePlatformMeshPart(groundVertices, groundTriangles, groundNormals, grassVertices, grassTriangles, grassNormals2, grassUv, point1, point2, point4, point5, 
                platformData, vParam, false);
            
            //(Re)Create
            //----------
            Transform groundParent = CreateGroundMesh(true, materials, vParam, groundVertices, groundTriangles, groundNormals, LayerMask.NameToLayer("Platform"), grassVertices, grassTriangles, grassNormals2, grassUv, islandParent);

            //Colliders
            //---------
            Vector2[] colliderVertices = new Vector2[2];
            // The collider runs along the top surface from the left corner to the right corner, in
            // the ground object's space, whose origin is the platform's left corner.
            colliderVertices[0] = Vector2.zero;
            colliderVertices[1] = Vector3.right * platformData.Size.x;

            EdgeCollider2D edgeCollider = groundParent.GetComponent<EdgeCollider2D>();
            if (edgeCollider == null)
            {
                edgeCollider = groundParent.gameObject.AddComponent<EdgeCollider2D>();
            }
            // usedByEffector has to be set for the PlatformEffector2D to act on this collider.
            edgeCollider.usedByEffector = true;
            edgeCollider.points = colliderVertices;

            //Platform effector
            //-----------------
            PlatformEffector2D platformEffector2D = groundParent.GetComponent<PlatformEffector2D>();
            if (platformEffector2D == null)
            {
                platformEffector2D = groundParent.gameObject.AddComponent<PlatformEffector2D>();
            }

            // One-way with no side arc: bodies pass up through the platform and land on its top;
            // useColliderMask false leaves which bodies collide to the physics layer matrix.
            platformEffector2D.useOneWay = true;
            platformEffector2D.surfaceArc = 170f; //Small margin can use only collider
            platformEffector2D.useColliderMask = false;
            platformEffector2D.sideArc = 0f;
        }

        /// <summary>
        /// Create mesh
        /// </summary>
        private static Transform CreateGroundMesh(bool isPlatform, TerrainMaterials materials, TerrainVisualParameters vParam, List<Vector3> groundVertices, List<int> groundTriangles, List<Vector3> groundNormals, int groundLayer, List<Vector3> grassVertices, List<int> grassTriangles, List<Vector3> grassNormals, List<Vector2> grassUv, Transform parent)
        {
            // One random horizontal uv shift is drawn per mesh. Ground uv is position divided by
            // GroundUvScale plus this shift, so the texture tiles in world units. Example: vertex
            // (3, -1), scale 2 and shift (0.4, 0) give uv (1.9, -0.5).
            float rngOffsetX = UnityEngine.Random.Range(0f, 1f);

            Vector3 uvOffset = new Vector2(rngOffsetX, isPlatform ? vParam.PlatformUvVerticalPosition.RandomValue : 0f);

            List<Vector2> uv = new List<Vector2>();
            for (int i = 0; i < groundVertices.Count; i++)
            {
                uv.Add((groundVertices[i] / vParam.GroundUvScale) + uvOffset);
            }

            for (int i = 0; i < grassUv.Count; i++)
            {
                // Grass uv x follows world x; y is squeezed by GrassUvMultiplier, so top vertices
                // (1) stay at 1 and bottom ones (0) become 0.02. The caller's grassUv list is
                // overwritten in place.
                Vector2 point = new Vector2(grassVertices[i].x / vParam.GrassUvScale, 1f - (1f - grassUv[i].y) * GrassUvMultiplier);
                grassUv[i] = point;
            }

            // Every vertex of both meshes gets the same blue vertex colour.
            List<Color> groundColors = new List<Color>();
            for (int i = 0; i < groundVertices.Count; i++)
            {
                groundColors.Add(Color.blue);
            }

            List<Color> grassColors = new List<Color>();
            for (int i = 0; i < grassVertices.Count; i++)
            {
                grassColors.Add(Color.blue);
            }

            // Each call creates new Mesh objects, which the filters below receive through their
            // mesh property.
            Mesh groundMesh = new Mesh
            {
                vertices = groundVertices.ToArray(),
                triangles = groundTriangles.ToArray(),
                uv = uv.ToArray(),
                normals = groundNormals.ToArray(),
                colors = groundColors.ToArray()
            };


            Mesh grassMesh = new Mesh
            {
                vertices = grassVertices.ToArray(),
                triangles = grassTriangles.ToArray(),
                uv = grassUv.ToArray(),
                normals = grassNormals.ToArray(),
                colors = grassColors.ToArray()
            };

            Transform groundParent = CreateChild("GroundMesh", parent);
            // Ground sits at z -2 and grass at -3, keeping the two layers at distinct depths; only
            // the ground object gets groundLayer, while the grass object keeps the default layer
            // of a new GameObject.
            groundParent.localPosition = -Vector3.forward * MeshMargin;
            groundParent.gameObject.layer = groundLayer;
            MeshFilter groundMeshFilter = groundParent.GetComponent<MeshFilter>();
            if (groundMeshFilter == null)
            {
                groundMeshFilter = groundParent.gameObject.AddComponent<MeshFilter>();
            }
            groundMeshFilter.mesh = groundMesh;
            MeshRenderer groundRenderer = groundParent.GetComponent<MeshRenderer>();
            if (groundRenderer == null)
            {
                groundRenderer = groundParent.gameObject.AddComponent<MeshRenderer>();
            }
            groundRenderer.material = materials.GroundMaterial;

            Transform grassParent = CreateChild("GrassMesh", parent);
            grassParent.localPosition = -Vector3.forward * (MeshMargin + 1f);

            MeshFilter grassFilter = grassParent.GetComponent<MeshFilter>();
            if (grassFilter == null)
            {
                grassFilter = grassParent.gameObject.AddComponent<MeshFilter>();
            }
            grassFilter.mesh = grassMesh;
            MeshRenderer grassRenderer = grassParent.GetComponent<MeshRenderer>();
            if (grassRenderer == null)
            {
                grassRenderer = grassParent.gameObject.AddComponent<MeshRenderer>();
            }
            grassRenderer.material = materials.GrassMaterial;

            // The caller attaches colliders to this ground object.
            return groundParent;
        }

        /// <summary>
        /// Creates a part of a platform mesh part. It can be either a flat edge or a slope edge.
        /// 
        /// Must be used with true then false for bool left.
        /// </summary>
        /// <param name="pointC">The point C. Must be different than -1</param>
        /// <param name="pointD">The point D. Must be different than -1</param>
        /// <param name="pointCGrass">The point C for grass. Must be different than -1</param>
        /// <param name="pointDGrass">The point D for grass. Must be different than -1</param>
        /// <param name="left">The direction of the current part of the mesh. If left = false, it iss on the right.</param>
        private static void CreatePlatformMeshPart(List<Vector3> groundVertices, List<int> groundTriangles, List<Vector3> groundNormals, List<Vector3> grassVertices, List<int> grassTriangles, List<Vector3> grassNormals, List<Vector2> grassUv, int pointC, int pointD, int pointCGrass, int pointDGrass, PlatformData p, TerrainVisualParameters vParam, bool left)
        {
            //Variables
            //---------
            //-------------
            //|A----------|
            //|B          |
            //|           |
            //|e    -   f |
            //|C    |     |
            //|D      -   |

            Vector3 pointA = groundVertices[pointC] - Vector3.right * (p.Size.x / 2f) * (left ? 1f : -1f);
            // A is the outer top corner: half the width left of the centre on the left pass (x 0),
            // right of it on the right pass (x = width). B is one thickness below it, and the
            // grass pair is offset the same way as the grass centre column.
            Vector3 pointB = pointA - Vector3.up * p.Size.y;
            Vector3 pointAGrass = pointA + Vector3.up * vParam.GrassOffset.y;
            Vector3 pointBGrass = pointAGrass - Vector3.up * vParam.GrassSize;

            // The top corner centre lies PlatformTopCornerSize inward and down from the grass top
            // corner; the bottom one lies the same way inward and up from whichever of B and the
            // grass bottom is lower. One pair of corner centres serves both meshes, so their
            // rounded outlines share the same arcs.
            Vector3 topcornerPosition = pointAGrass + new Vector3(left ? 1f : -1f, -1f, 0f) * vParam.PlatformTopCornerSize;
            Vector3 bottomCornerPosition = ((pointB.y < pointBGrass.y ? pointB : pointBGrass) + new Vector3(left ? 1f : -1f, 1f, 0f) * vParam.PlatformBottomCornerSize);

            #region Ground
            // The ground block passes null uv because CreateGroundMesh derives ground uv from
            // positions.
            CreatePlatformMeshPartBlock(groundVertices,
                    groundTriangles,
                    groundNormals,
                    null,
                    pointC,
                    pointD,
                    pointA,
                    pointB,
                    topcornerPosition,
                    vParam.PlatformTopCornerSize,
                    vParam.PlatformTopCornerIteration,
                    bottomCornerPosition,
                    vParam.PlatformBottomCornerSize,
                    vParam.PlatformBottomCornerIteration,
                    left);
            #endregion

            #region Grass
            // The grass block fills grassUv as it adds vertices, keeping the uv list as long as
            // the vertex list.
            CreatePlatformMeshPartBlock(grassVertices,
                grassTriangles,
                grassNormals,
                grassUv,
                pointCGrass,
                pointDGrass,
                pointAGrass,
                pointBGrass,
                topcornerPosition,
                vParam.PlatformTopCornerSize,
                vParam.PlatformTopCornerIteration,
                bottomCornerPosition,
                vParam.PlatformBottomCornerSize,
                vParam.PlatformBottomCornerIteration,
                left);
            #endregion
        }

        /// <summary>
        /// Builds one half of a slab between the centre column C-D and the outer side A'-B',
        /// rounding the outer top and bottom corners with triangle fans. Every added vertex gets a
        /// normal and, when uv is not null, a uv y equal to its height above B' divided by the slab
        /// height.
        /// </summary>
        private static void CreatePlatformMeshPartBlock(List<Vector3> vertices, List<int> triangles, List<Vector3> normals, List<Vector2> uv, int pointC, int pointD, Vector3 pointAPrime, Vector3 pointBPrime, Vector3 cornerPositionTop, float cornerSizeTop, float cornerIterationTop, Vector3 cornerPositionBottom, float cornerSizeBottom, float cornerIterationBottom, bool left)
        {
            // length is the slab height used for every uv fraction: a vertex at A'.y gets 1 and
            // one at B'.y gets 0.
            float length = MathExt.Distance(pointAPrime.y, pointBPrime.y);

            int pointE, pointE2, pointF, pointF2;
            // A corner centre at or above the top edge means no rounding: E and E2 both lie on the
            // top edge, E at the side and E2 at the corner's x.
            if (cornerPositionTop.y >= pointAPrime.y)
            {
                vertices.Add(pointAPrime);
                pointE = vertices.Count - 1;

                float uvY = MathExt.Distance(pointAPrime.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY));
                uv?.Add(Vector2.up * uvY);

                vertices.Add(new Vector2(cornerPositionTop.x, pointAPrime.y));
                pointE2 = vertices.Count - 1;

                float uvY2 = MathExt.Distance(pointAPrime.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY2));
                uv?.Add(Vector2.up * uvY2);
            }
            else
            {
                // Rounded case: E lies on the outer side at the corner centre's height and E2 is
                // the corner centre itself, the hub of the fan.
                vertices.Add(new Vector2(pointAPrime.x, cornerPositionTop.y));
                pointE = vertices.Count - 1;
                
                float uvY = MathExt.Distance(cornerPositionTop.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY));
                uv?.Add(Vector2.up * uvY);

                vertices.Add(cornerPositionTop);
                pointE2 = vertices.Count - 1;
                
                float uvY2 = MathExt.Distance(cornerPositionTop.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY2));
                uv?.Add(Vector2.up * uvY2);

                Vector3 end = cornerPositionTop + Vector3.up * cornerSizeTop; //Corner end

                // directionStart points outward and directionEnd straight up, both cornerSizeTop
                // long, so the lerped and normalised directions trace a quarter circle from the
                // side to the top.
                Vector3 directionStart = vertices[pointE] - vertices[pointE2];
                Vector3 directionEnd = end - vertices[pointE2];

                int previousTrianglePoint = pointE;
                // Runs cornerIterationTop + 1 times with t = (i + 1) / (n + 1); for n = 3 that is
                // 0.25, 0.5, 0.75 and 1, the last landing on the corner end.
                for (int i = 0; i < cornerIterationTop + 1; i++)
                {
                    float relativeTimeL = 1f / (cornerIterationTop + 1) * (i + 1/*Add direction*/);

                    Vector3 point = vertices[pointE2] + Vector3.Lerp(directionStart, directionEnd, relativeTimeL).normalized * cornerSizeTop;

                    // Points below the top edge become fan vertices; each new triangle joins the
                    // point, the hub and the previous point.
                    if (point.y < pointAPrime.y)
                    {
                        vertices.Add(point);
                        int pointD2 = vertices.Count - 1;
                        float uvYCorner = MathExt.Distance(point.y, pointBPrime.y) / length;
                        normals.Add(-Vector3.right * (1f - uvYCorner));
                        uv?.Add(Vector2.up * uvYCorner);

                        if (left)
                        {
                            triangles.Add(pointD2);
                            triangles.Add(pointE2);
                            triangles.Add(previousTrianglePoint);
                        }
                        else
                        {
                            triangles.Add(pointD2);
                            triangles.Add(previousTrianglePoint);
                            triangles.Add(pointE2);
                        }

                        previousTrianglePoint = pointD2;
                    }
                    else
                    {
                        // The first point at or above the top edge is replaced by where the
                        // segment from the previous point crosses the horizontal through C,
                        // clipping the arc to the slab, and the loop stops. The ground block uses
                        // the grass-based corner, which can reach above the ground top, so its arc
                        // can be clipped before t = 1.
                        Vector3 intersection = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(vertices[pointC] + Vector3.right, vertices[pointC], point, vertices[previousTrianglePoint], out bool isIntersecting);
                        Check.IsTrue(isIntersecting, string.Empty);
                        
                        vertices.Add(intersection);
                        int pointD2 = vertices.Count - 1;
                        float uvYCorner = MathExt.Distance(intersection.y, pointBPrime.y) / length;
                        normals.Add(-Vector3.right * (1f - uvYCorner));
                        uv?.Add(Vector2.up * uvYCorner);
                        
                        if (left)
                        {
                            triangles.Add(pointD2);
                            triangles.Add(pointE2);
                            triangles.Add(previousTrianglePoint);
                        }
                        else
                        {
                            triangles.Add(pointD2);
                            triangles.Add(previousTrianglePoint);
                            triangles.Add(pointE2);
                        }

                        previousTrianglePoint = pointD2;

                        break;
                    }
                }

                // The last fan triangle closes the arc to the top centre C.
                if (left)
                {
                    triangles.Add(previousTrianglePoint);
                    triangles.Add(pointC);
                    triangles.Add(pointE2);
                }
                else
                {
                    triangles.Add(previousTrianglePoint);
                    triangles.Add(pointE2);
                    triangles.Add(pointC);
                }
            }

            // The bottom corner mirrors the top: a centre at or below B' means no rounding;
            // otherwise an arc is swept from the side down toward the bottom edge and clipped at
            // the horizontal through D.
            if (cornerPositionBottom.y <= pointBPrime.y)
            {
                vertices.Add(pointBPrime);
                pointF = vertices.Count - 1;

                float uvY = MathExt.Distance(pointBPrime.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY));
                uv?.Add(Vector2.up * uvY);
                
                vertices.Add(new Vector2(cornerPositionBottom.x, pointBPrime.y));
                pointF2 = vertices.Count - 1;
                
                float uvY2 = MathExt.Distance(pointBPrime.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY2));
                uv?.Add(Vector2.up * uvY2);
            }
            else
            {
                vertices.Add(new Vector2(pointBPrime.x, cornerPositionBottom.y));
                pointF = vertices.Count - 1;
                
                float uvY = MathExt.Distance(cornerPositionBottom.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY));
                uv?.Add(Vector2.up * uvY);
                
                vertices.Add(cornerPositionBottom);
                pointF2 = vertices.Count - 1;
                
                float uvY2 = MathExt.Distance(cornerPositionBottom.y, pointBPrime.y) / length;
                normals.Add(-Vector3.right * (1f - uvY2));
                uv?.Add(Vector2.up * uvY2);

                Vector3 end = cornerPositionBottom - Vector3.up * cornerSizeBottom; //Corner end
                Vector3 directionStart = vertices[pointF] - vertices[pointF2];
                Vector3 directionEnd = end - vertices[pointF2];

                int previousTrianglePoint = pointF;
                for (int i = 0; i < cornerIterationBottom + 1; i++)
                {
                    float relativeTimeL = 1f / (cornerIterationBottom + 1) * (i + 1/*Add direction*/);

                    Vector3 point = vertices[pointF2] + Vector3.Lerp(directionStart, directionEnd, relativeTimeL).normalized * cornerSizeBottom;

                    if (point.y > pointBPrime.y)
                    {
                        vertices.Add(point);
                        int pointD2 = vertices.Count - 1;
                        float uvYCorner = MathExt.Distance(point.y, pointBPrime.y) / length;
                        normals.Add(-Vector3.right * (1f - uvYCorner));
                        uv?.Add(Vector2.up * uvYCorner);

                        if (left)
                        {
                            triangles.Add(pointD2);
                            triangles.Add(previousTrianglePoint);
                            triangles.Add(pointF2);
                        }
                        else
                        {
                            triangles.Add(pointD2);
                            triangles.Add(pointF2);
                            triangles.Add(previousTrianglePoint);
                        }

                        previousTrianglePoint = pointD2;
                    }
                    else
                    {
                        // Clipping uses the bottom centre D, as the top arc used C.
                        Vector3 intersection = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(vertices[pointD] + Vector3.right, vertices[pointD], point, vertices[previousTrianglePoint], out bool isIntersecting);
                        Check.IsTrue(isIntersecting, string.Empty);
                        
                        vertices.Add(intersection);
                        int pointD2 = vertices.Count - 1;
                        float uvYCorner = MathExt.Distance(intersection.y, pointBPrime.y) / length;
                        normals.Add(-Vector3.right * (1f - uvYCorner));
                        uv?.Add(Vector2.up * uvYCorner);
                        
                        if (left)
                        {
                            triangles.Add(pointD2);
                            triangles.Add(previousTrianglePoint);
                            triangles.Add(pointF2);
                        }
                        else
                        {
                            triangles.Add(pointD2);
                            triangles.Add(pointF2);
                            triangles.Add(previousTrianglePoint);
                        }

                        previousTrianglePoint = pointD2;

                        break;
                    }
                }

                // Closes the bottom fan to D.
                if (left)
                {
                    triangles.Add(previousTrianglePoint);
                    triangles.Add(pointF2);
                    triangles.Add(pointD);
                }
                else
                {
                    triangles.Add(previousTrianglePoint);
                    triangles.Add(pointD);
                    triangles.Add(pointF2);
                }
            }

            // Two quads finish the half: E, E2, F, F2 is the outer band between the corners, and
            // E2, C, F2, D joins it to the centre column. The winding is swapped on the right pass
            // so both mirrored halves face the same way.
            if (left)
            {
                triangles.Add(pointE);
                triangles.Add(pointE2);
                triangles.Add(pointF);

                triangles.Add(pointE2);
                triangles.Add(pointF2);
                triangles.Add(pointF);

                triangles.Add(pointE2);
                triangles.Add(pointC);
                triangles.Add(pointF2);

                triangles.Add(pointC);
                triangles.Add(pointD);
                triangles.Add(pointF2);
            }
            else
            {
                triangles.Add(pointE);
                triangles.Add(pointF);
                triangles.Add(pointE2);

                triangles.Add(pointE2);
                triangles.Add(pointF);
                triangles.Add(pointF2);

                triangles.Add(pointE2);
                triangles.Add(pointF2);
                triangles.Add(pointC);

                triangles.Add(pointC);
                triangles.Add(pointF2);
                triangles.Add(pointD);
            }
        }

        /// <summary>
        /// Create an island collider and mesh.
        /// </summary>
        private static void CreateIslandMesh(IslandData islandData, TerrainMaterials materials, TerrainVisualParameters vParam, Dimensions d, int islandIndex, Transform archipelagoParent)
        {
            //Create parent
            Transform islandParent = CreateChild("Island" + islandIndex, archipelagoParent);
            // Island objects sit at their x offset inside the archipelago; vertical positions come
            // from the edge data, with y 0 as the island base.
            islandParent.SetParent(archipelagoParent);
            islandParent.SetLocalPositionX(islandData.LocalPosition);

            //Variables
            //---------

            //Ground mesh
            //-----------
            List<Vector3> groundVertices = new List<Vector3>();
            List<int> groundTriangles = new List<int>();
            List<Vector3> groundNormals = new List<Vector3>();

            //Grass mesh
            //----------
            List<Vector3> grassVertices = new List<Vector3>();
            List<int> grassTriangles = new List<int>();
            List<Vector3> grassNormals2 = new List<Vector3>();
            List<Vector2> grassUv = new List<Vector2>();

            //Colliders
            //---------
            List<Vector2> colliderVertices = new List<Vector2>();

            //Mesh - Bigger platform
            //----------------------
            for (int i = 0; i < islandData.EdgeData.Length / 2; i++)
            {
                // The loop expects edges to alternate slope and flat, starting with a slope, so
                // flats sit at the odd indices; index 2i + 1 visits each flat with the slope on
                // either side. Example: five edges U F U F D visit indices 1 and 3.
                int index = i * 2 + 1;
                EdgeData previous = islandData.EdgeData[index - 1];
                EdgeData current = islandData.EdgeData[index];
                EdgeData next = islandData.EdgeData[index + 1];

                // C is the top centre of the flat and D lies straight below it at y 0; both halves
                // of this block share them.
                groundVertices.Add(Vector3.right * (current.LocalPosition.x + current.RealSize.x / 2f) + Vector3.up * current.LocalPosition.y);
                int point1 = groundVertices.Count - 1;
                groundNormals.Add(-Vector3.forward);

                groundVertices.Add(new Vector2(groundVertices[point1].x, 0));
                int point2 = groundVertices.Count - 1;
                groundNormals.Add(-Vector3.forward);

                // The grass column starts GrassOffset.y above the ground top and ends GrassSize
                // lower, with uv y 1 at the top and 0 at the bottom.
                grassVertices.Add(groundVertices[point1] + Vector3.up * vParam.GrassOffset.y);

                int point4 = grassVertices.Count - 1;
                grassNormals2.Add(-Vector3.forward);

                //Uv half size because it's flat.
                grassUv.Add(Vector2.up);

                grassVertices.Add(grassVertices[grassVertices.Count - 1] - Vector3.up * vParam.GrassSize);
                int point5 = grassVertices.Count - 1;
                grassNormals2.Add(-Vector3.forward);

                grassUv.Add(Vector2.zero);

                // A rising slope on the left falls away from the flat, so that side gets a slope
                // face; a falling slope on the left means the neighbour is higher, so the side is
                // a plain wall. Any other neighbour is reported as impossible.
                if (previous.SlopeType == SlopeType.SlopeUp)
                {
                    CreateIslandMeshSlope(groundVertices, groundTriangles, groundNormals, grassVertices, grassTriangles, grassNormals2, grassUv, colliderVertices, point1, point2, point4, point5, current, previous, d, vParam, true);
                }
                else if (previous.SlopeType == SlopeType.SlopeDown)
                {
                    CreateIslandMeshFlat(groundVertices, groundTriangles, groundNormals, grassVertices, grassTriangles, grassNormals2, grassUv, colliderVertices, point1, point2, point4, point5, current, d, vParam, true);
                }
                else
                {
                    Check.Crash("Impossible case");
                }

                // The right side mirrors the left: a down slope falls away and gets a slope face,
                // while an up slope leads to higher ground and gets a wall.
                if (next.SlopeType == SlopeType.SlopeDown)
                {
                    CreateIslandMeshSlope(groundVertices, groundTriangles, groundNormals, grassVertices, grassTriangles, grassNormals2, grassUv, colliderVertices, point1, point2, point4, point5, current, next, d, vParam, false);
                }
                else if (next.SlopeType == SlopeType.SlopeUp)
                {
                    CreateIslandMeshFlat(groundVertices, groundTriangles, groundNormals, grassVertices, grassTriangles, grassNormals2, grassUv, colliderVertices, point1, point2, point4, point5, current, d, vParam, false);
                }
                else
                {
                    Check.Crash("Impossible case");
                }
            }

            //Smaller platform.
            float offsetX = 2f / Mathf.Tan(d.SlopeAngle * Mathf.Deg2Rad);
            // Beneath the island a skirt runs from y 0 down to -2, flaring outward by offsetX, the
            // horizontal run of a two-unit drop at the slope angle. Example: SlopeAngle 45° gives
            // offsetX = 2, putting the left foot at (-2, -2); offsetX2, half a flat cell, sets the
            // inner edge of each flared end.
            float offsetX2 = d.FlatWidth / 2f;

            groundVertices.Add(Vector3.zero);
            int pointC = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.right);

            groundVertices.Add(-Vector3.right * offsetX - Vector3.up * 2f);
            int point3 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.right);

            groundVertices.Add(groundVertices[pointC] + Vector3.right * offsetX2);
            int point4_ = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            groundVertices.Add(groundVertices[point3] + Vector3.right * offsetX2);
            int point5_ = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            groundVertices.Add(Vector3.right * islandData.Size.x);
            int point6 = groundVertices.Count - 1;
            groundNormals.Add(Vector3.right);

            groundVertices.Add(groundVertices[point6] + Vector3.right * offsetX - Vector3.up * 2f);
            int point7 = groundVertices.Count - 1;
            groundNormals.Add(Vector3.right);

            groundVertices.Add(groundVertices[point6] - Vector3.right * offsetX2);
            int point8 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            groundVertices.Add(groundVertices[point7] - Vector3.right * offsetX2);
            int point9 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            // Six triangles fill the skirt: the left flare, a strip across the island width, and
            // the right flare.
            groundTriangles.Add(pointC);
            groundTriangles.Add(point4_);
            groundTriangles.Add(point3);
            groundTriangles.Add(point4_);
            groundTriangles.Add(point5_);
            groundTriangles.Add(point3);
            groundTriangles.Add(point4_);
            groundTriangles.Add(point8);
            groundTriangles.Add(point5_);
            groundTriangles.Add(point8);
            groundTriangles.Add(point9);
            groundTriangles.Add(point5_);
            groundTriangles.Add(point8);
            groundTriangles.Add(point6);
            groundTriangles.Add(point9);
            groundTriangles.Add(point6);
            groundTriangles.Add(point7);
            groundTriangles.Add(point9);

            // The collider path gathered by the part builders is closed under the island: the
            // right end drops to y -2 and the start gains (0, -2), giving the polygon a flat
            // bottom at -2.
            colliderVertices.Add(Vector2.right * islandData.Size.x);
            colliderVertices.Add(colliderVertices[colliderVertices.Count - 1] - Vector2.up * 2f);
            colliderVertices.Insert(0, -Vector2.up * 2f);

            // isPlatform false: no vertical uv jitter, and the ground object goes on the Ground
            // layer.
            Transform groundParent = CreateGroundMesh(false, materials, vParam, groundVertices, groundTriangles, groundNormals, LayerMask.NameToLayer("Ground"), grassVertices, grassTriangles, grassNormals2, grassUv, islandParent);

            PolygonCollider2D islandCollider = groundParent.GetComponent<PolygonCollider2D>();
            if (islandCollider == null)
            {
                islandCollider = groundParent.gameObject.AddComponent<PolygonCollider2D>();
            }
            // Replaces the first path of the collider with the island outline.
            islandCollider.SetPath(0, colliderVertices.ToArray());
            
            //Props 
            Transform propsParent = CreateChild("Props", islandParent);
            
            // Props are placed only when PropsData is set; every position is drawn independently,
            // so props can overlap.
            if (vParam.PropsData != null)
            {
                List<int> flatEdgeDataList = new List<int>();
                List<int> flatEdgeDataListValues = new List<int>();
                List<int> flatEdgeDataListWeights = new List<int>();

                // Candidates are the flat edges, collected once and then filtered for each prop by
                // root size.
                for (int i = 0; i < islandData.EdgeData.Length; i++)
                {
                    if (!islandData.EdgeData[i].IsSlope)
                    {
                        flatEdgeDataList.Add(i);
                    }
                }

                foreach (PropsData props in vParam.PropsData)
                {
                    // The value and weight lists are reused for every prop, so they are emptied
                    // first.
                    flatEdgeDataListValues.Clear();
                    flatEdgeDataListWeights.Clear();

                    // An invalid entry is skipped with a warning and the remaining props are still
                    // placed.
                    if (props.Prefab == null)
                    {
                        Debug.LogWarning("GenerateMesh: a props has been ignored because the prefab can't be null!");
                        continue;
                    }
                    else if (props.SpawnRate.Min < 0)
                    {
                        Debug.LogWarning("GenerateMesh: a props has been ignored because Spawn Rate must be at least 0!");
                        continue;
                    }
                    else if (props.RootSize < 0.1f)
                    {
                        Debug.LogWarning("GenerateMesh: a props has been ignored because Root Size must be at least 0.1!");
                        continue;
                    }

                    // An edge qualifies when its width is at least RootSize; its flat-cell count
                    // becomes its weight, so longer flats are picked more often, and the widths
                    // add up to the usable length.
                    float maxCalculation = 0f;
                    foreach (int i in flatEdgeDataList)
                    {
                        float sizeOfEdge = islandData.EdgeData[i].Length * d.FlatWidth;
                        if (props.RootSize <= sizeOfEdge)
                        {
                            flatEdgeDataListValues.Add(i);
                            flatEdgeDataListWeights.Add(islandData.EdgeData[i].Length);

                            maxCalculation += sizeOfEdge;
                        }
                    }

                    float randomRate = props.SpawnRate.RandomValue;
                    // Count = floor(usable length / RootSize × random rate). Example: usable
                    // widths 3 and 2, RootSize 0.5 and rate 0.4 give floor(10 × 0.4) = 4 props.
                    // With no qualifying edge the count is 0, so the weighted pick is never called
                    // with empty lists.
                    int maxIteration = Mathf.FloorToInt(maxCalculation / props.RootSize * randomRate);
                    for (int i = 0; i < maxIteration; i++)
                    {
                        int randomIndex = flatEdgeDataListValues[RandomExt.RangeWeight(flatEdgeDataListWeights)];
                        EdgeData edgeData = islandData.EdgeData[randomIndex];

                        // The root centre stays at least RootSize / 2 inside both ends of the
                        // chosen edge.
                        float propsOffsetX = UnityEngine.Random.Range(props.RootSize / 2f, edgeData.RealSize.x - props.RootSize / 2f);
                        // Instantiated under Props, then placed on the edge's surface at z =
                        // -Sorting.
                        GameObject propsInstance = UnityEngine.Object.Instantiate(props.Prefab, propsParent, true);
                        propsInstance.transform.localPosition = new Vector3(edgeData.LocalPosition.x + propsOffsetX, edgeData.LocalPosition.y, -props.Sorting);

                        //Change renderer material
                        foreach (Renderer r in propsInstance.GetComponentsInChildren<Renderer>())
                        {
                            // Every renderer under the instance switches to the shared props
                            // material.
                            r.material = materials.PropsMaterial;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a part of an island mesh part. It can be either a flat edge or a slope edge.
        /// 
        /// Must be used with true then false for bool left.
        /// </summary>
        /// <param name="pointC">The point C. Must be different than -1</param>
        /// <param name="pointD">The point D. Must be different than -1</param>
        /// <param name="pointCGrass">The point C for grass. Must be different than -1</param>
        /// <param name="pointDGrass">The point D for grass. Must be different than -1</param>
        /// <param name="left">The direction of the current part of the mesh. If left = false, it iss on the right.</param>
        private static void CreateIslandMeshSlope(List<Vector3> groundVertices, List<int> groundTriangles, List<Vector3> groundNormals, List<Vector3> grassVertices, List<int> grassTriangles, List<Vector3> grassNormals, List<Vector2> grassUv, List<Vector2> colliderVertices, int pointC, int pointD, int pointCGrass, int pointDGrass, EdgeData flatEdge, EdgeData slopeEdge, Dimensions d, TerrainVisualParameters vParam, bool left)
        {
            //Ground vertices
            //---------------
            //-------------
            //|A----------|
            //|B----------|
            //|b          |
            //|e  -       |
            //|C  |       |
            //|D          |

            //Grass vertices
            //--------------
            //-------------------
            //|A----------------|
            //|B----------------|
            //|b                |
            //|e      g----------r
            //|C      B\         |
            //|D      b -        |
            //|    ---------------

            //Slope edge
            //----------
            //-----------|
            //-----------|
            //----------b|
            //----------e|
            //          /|
            //        / -|
            //       |   |

            float grassUvWidth = vParam.GrassOffset.y / Mathf.Tan(d.SlopeAngle * Mathf.Deg2Rad);
            // grassUvWidth, computed above, is the horizontal run of a GrassOffset.y rise at the
            // slope angle; grassSlopeUv is that run and rise as an offset from a ground point to
            // the grass top. Example: 45°, GrassOffset.y 0.2, GrassSize 0.5 and FlatWidth 1 give
            // 0.2, then grassUvHeight 0.5 and slopeOffset 0.5 - 0.2 = 0.3.
            Vector3 grassSlopeUv = new Vector2(grassUvWidth * (left ? 1f : -1f), vParam.GrassOffset.y);

            float grassUvHeight = vParam.GrassSize / Mathf.Tan(d.SlopeAngle * Mathf.Deg2Rad);
            float slopeOffset = (d.FlatWidth / 2) - grassUvWidth;

            //Mesh
            int pointE;
            int pointF;
            
            // A one-cell flat has no room between its centre and its end, so E and the grass F
            // reuse C instead of adding vertices.
            if (flatEdge.Length == 1)
            {
                //If flat too small, have to reuse C & e.
                pointE = pointC;
                pointF = pointCGrass;
            }
            else
            {
                // E sits half a flat cell in from the flat's end: a 3-cell flat with FlatWidth 1
                // puts it 1 from C, i.e. 0.5 from the end. The grass shift works out to the same
                // distance, since slopeOffset + grassUvWidth = FlatWidth / 2.
                groundVertices.Add(groundVertices[pointC] - Vector3.right * (flatEdge.RealSize.x / 2f - d.FlatWidth / 2f) * (left ? 1f : -1f));
                pointE = groundVertices.Count - 1;
                groundNormals.Add(-Vector3.forward);

                grassVertices.Add(grassVertices[pointCGrass] - Vector3.right * (flatEdge.RealSize.x / 2f - slopeOffset - grassUvWidth) * (left? 1f : -1f));
                pointF = grassVertices.Count - 1;
                grassNormals.Add(-Vector3.forward);

                grassUv.Add(Vector2.up);
            }

            //Island
            //----------
            groundVertices.Add(Vector3.right * (slopeEdge.LocalPosition.x + (left ? 0f : slopeEdge.RealSize.x)) + Vector3.up * ((slopeEdge.Position.y - slopeEdge.Length) * d.SlopeHeight));
            // A is the slope's outer foot: the slope edge's start on the left pass or its end on
            // the right, at the edge's level minus its length, since slope edges store their top
            // level.
            int pointA = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.right * (left ? 1f : -1f));

            // Only the left pass adds the foot to the collider path; both passes add the corner
            // further down.
            if (left)
            {
                colliderVertices.Add(groundVertices[pointA]);
            }

            // point2 repeats A's position with a -forward normal, and the fill beneath the foot
            // uses it instead of A.
            groundVertices.Add(groundVertices[pointA]);
            int point2 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            // point4 lies at foot level, half a flat cell inward from A; the column between C-D
            // and the slope is built around it.
            groundVertices.Add(groundVertices[pointA] + d.FlatWidth / 2 * Vector3.right * (left ? 1f : -1f));
            int point4 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            //Grass
            grassVertices.Add(grassVertices[pointF] - Vector3.right * grassUvHeight * (left ? 1f : -1f) - Vector3.up * vParam.GrassSize);

            int point5 = grassVertices.Count - 1;
            grassNormals.Add(-Vector3.forward);

            grassUv.Add(Vector2.zero);

            //Triangles
            if (left)
            {
                // Two triangles join the centre column C-D to point4 and E, and the grass gets the
                // matching pair between its centre column, point5 and F.
                groundTriangles.Add(pointC);
                groundTriangles.Add(pointD);
                groundTriangles.Add(point4);

                groundTriangles.Add(pointC);
                groundTriangles.Add(point4);
                groundTriangles.Add(pointE);

                grassTriangles.Add(pointCGrass);
                grassTriangles.Add(pointDGrass);
                grassTriangles.Add(point5);

                grassTriangles.Add(pointCGrass);
                grassTriangles.Add(point5);
                grassTriangles.Add(pointF);
            }
            else
            {
                groundTriangles.Add(pointC);
                groundTriangles.Add(point4);
                groundTriangles.Add(pointD);

                groundTriangles.Add(pointC);
                groundTriangles.Add(pointE);
                groundTriangles.Add(point4);

                grassTriangles.Add(pointCGrass);
                grassTriangles.Add(point5);
                grassTriangles.Add(pointDGrass);

                grassTriangles.Add(pointCGrass);
                grassTriangles.Add(pointF);
                grassTriangles.Add(point5);
            }

            // When the slope's foot is above the base, the gap beneath the foot down to y 0 is
            // filled using the foot copy and a new point at y 0.
            if (slopeEdge.Position.y - slopeEdge.Length > 0)
            {
                //Close island left
                groundVertices.Add(new Vector2(groundVertices[pointA].x, 0));
                int point6 = groundVertices.Count - 1;
                groundNormals.Add(-Vector3.forward);

                if (left)
                {
                    groundTriangles.Add(point2);
                    groundTriangles.Add(point4);
                    groundTriangles.Add(point6);

                    groundTriangles.Add(point4);
                    groundTriangles.Add(pointD);
                    groundTriangles.Add(point6);
                }
                else
                {
                    groundTriangles.Add(point2);
                    groundTriangles.Add(point6);
                    groundTriangles.Add(point4);

                    groundTriangles.Add(point4);
                    groundTriangles.Add(point6);
                    groundTriangles.Add(pointD);
                }
            }
            
            //Vectors & Colliders
            Vector3 directionD = groundVertices[point4] - groundVertices[pointE];
            Vector3 directionE = groundVertices[point4] - groundVertices[pointA];
            // cornerPosition moves E outward by the A-to-point4 offset, landing on the flat's end
            // at flat height: the top of the slope, where the collider path also turns.
            Vector3 cornerPosition = groundVertices[pointE] - directionE;
            
            colliderVertices.Add(cornerPosition);

            //Island smooth corner
            if (Mathf.Approximately(vParam.IslandCornerSize, 0f))
            {
                // With no corner radius the slope face is two triangles, corner-point4-A and
                // corner-E-point4, and the grass band is extended outward by slopeOffset at its
                // top and bottom.
                groundVertices.Add(cornerPosition);
                int point7 = groundVertices.Count - 1;
                groundNormals.Add(-Vector3.right * (left ? 1f : -1f));

                grassVertices.Add(grassVertices[pointF] - Vector3.right * slopeOffset * (left? 1f : -1f));
                int point7Grass = grassVertices.Count - 1;
                grassNormals.Add(-Vector3.right * (left ? 1f : -1f));
                grassUv.Add(Vector2.up);

                grassVertices.Add(grassVertices[point5] - Vector3.right * slopeOffset * (left? 1f : -1f));
                int point8Grass = grassVertices.Count - 1;
                grassNormals.Add(-Vector3.right * (left? 1f : -1f));
                grassUv.Add(Vector2.zero);

                if (left)
                {
                    groundTriangles.Add(point7);
                    groundTriangles.Add(point4);
                    groundTriangles.Add(pointA);
                    
                    groundTriangles.Add(point7);
                    groundTriangles.Add(pointE);
                    groundTriangles.Add(point4);

                    grassTriangles.Add(point7Grass);
                    grassTriangles.Add(point5);
                    grassTriangles.Add(point8Grass);
                    
                    grassTriangles.Add(point7Grass);
                    grassTriangles.Add(pointF);
                    grassTriangles.Add(point5);
                }
                else
                {
                    groundTriangles.Add(point7);
                    groundTriangles.Add(pointA);
                    groundTriangles.Add(point4);
                    
                    groundTriangles.Add(point7);
                    groundTriangles.Add(point4);
                    groundTriangles.Add(pointE);

                    grassTriangles.Add(point7Grass);
                    grassTriangles.Add(point8Grass);
                    grassTriangles.Add(point5);

                    grassTriangles.Add(point7Grass);
                    grassTriangles.Add(point5);
                    grassTriangles.Add(pointF);
                }
            }
            else
            {
                //Ground vertices.
                //3                     2
                //----------------------|
                //----------------------|
                //------d4---------------
                //------/
                //---b7/--d5------------
                //---/
                //--e8/
                //--/---------
                //-/
                //-
                //-
                //1

                Vector3 offsetD = (Vector3)(Vector2.Perpendicular(-directionD * (left ? 1f : -1f)).normalized * vParam.IslandCornerSize);
                // The offsets are perpendicular to the slope line and the top line and scaled to
                // IslandCornerSize, with signs flipped between passes to follow the mirrored
                // shape. The fillet centre is where the two lines, each moved by its offset,
                // cross.
                Vector3 offsetE = (Vector3)(Vector2.Perpendicular(directionE * (left ? 1f : -1f)).normalized * vParam.IslandCornerSize);

                Vector3 cornerCenter = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(cornerPosition - offsetD, groundVertices[pointA] - offsetD, cornerPosition - offsetE, groundVertices[pointE] - offsetE, out bool isIntersecting1);
                Check.IsTrue(isIntersecting1, string.Empty);
                
                // cornerStart and cornerEnd are the feet of the perpendiculars from the centre
                // onto the slope line and the top line, where the arc meets each straight edge.
                Vector3 cornerStart = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(cornerPosition, groundVertices[pointA], cornerCenter, cornerCenter + offsetD, out bool isIntersecting2);
                Check.IsTrue(isIntersecting2, string.Empty);
                
                Vector3 cornerEnd = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(cornerPosition, groundVertices[pointE], cornerCenter, cornerCenter + offsetE, out bool isIntersecting3);
                Check.IsTrue(isIntersecting3, string.Empty);

                Vector3 directionCornerStart = cornerStart - cornerCenter;
                Vector3 directionCornerEnd = cornerEnd - cornerCenter;

                // The index array holds the start, IslandCornerIteration arc points, then the end.
                int[] sideCornerIndex1 = new int[vParam.IslandCornerIteration + 2];

                groundVertices.Add(cornerStart);
                sideCornerIndex1[0] = groundVertices.Count - 1;
                groundNormals.Add(-Vector3.right * (left ? 1f : -1f));

                float distance = Vector3.Distance(groundVertices[pointE], cornerEnd);
                groundVertices.Add(cornerEnd);
                sideCornerIndex1[sideCornerIndex1.Length - 1] = groundVertices.Count - 1;
                // Normals blend from -forward toward the outward direction by the vertex's
                // distance from the top line relative to half a flat width; the end point uses its
                // distance to E.
                groundNormals.Add(Vector3.Lerp(-Vector3.forward, -Vector3.right * (left ? 1f : -1f), distance / (d.FlatWidth / 2f)));

                for (int i = 0; i < vParam.IslandCornerIteration; i++)
                {
                    // t = (i + 1) / (n + 1) leaves out both endpoints, which are already stored; n
                    // = 2 gives arc points at 1/3 and 2/3.
                    float relativeTimeIslandCorner = 1f / (vParam.IslandCornerIteration + 1) * (i + 1 /*Add direction*/);

                    Vector3 point = cornerCenter + Vector3.Lerp(directionCornerStart, directionCornerEnd, relativeTimeIslandCorner).normalized * vParam.IslandCornerSize;
                    // distance2 is the horizontal distance from the arc point to the line
                    // E-point4, used for the normal blend.
                    Vector3 intersection = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(groundVertices[pointE], groundVertices[point4], point, point + Vector3.right, out bool isIntersectingi);
                    Check.IsTrue(isIntersectingi, string.Empty);
                    
                    float distance2 = Vector3.Distance(intersection, point);
  
                    groundVertices.Add(point);
                    sideCornerIndex1[i + 1/*+1 Because added one at start*/] = groundVertices.Count - 1;
                    
                    groundNormals.Add(Vector3.Lerp(-Vector3.forward, -Vector3.right * (left ? 1f : -1f), distance2 / (d.FlatWidth / 2f)));
                }

                // A fan around point4: the start with A, each pair of neighbouring arc points, and
                // the end with E.
                for (int index = 0; index < sideCornerIndex1.Length + 1; index++)
                {
                    if (index == 0)
                    {
                        if (left)
                        {
                            groundTriangles.Add(sideCornerIndex1[index]);
                            groundTriangles.Add(point4);
                            groundTriangles.Add(pointA);
                        }
                        else
                        {
                            groundTriangles.Add(sideCornerIndex1[index]);
                            groundTriangles.Add(pointA);
                            groundTriangles.Add(point4);
                        }
                    }
                    else if (index == sideCornerIndex1.Length)
                    {
                        if (left)
                        {
                            groundTriangles.Add(sideCornerIndex1[index - 1]);
                            groundTriangles.Add(pointE);
                            groundTriangles.Add(point4);
                        }
                        else
                        {
                            groundTriangles.Add(sideCornerIndex1[index - 1]);
                            groundTriangles.Add(point4);
                            groundTriangles.Add(pointE);
                        }
                    }
                    else
                    {
                        if (left)
                        {
                            groundTriangles.Add(sideCornerIndex1[index]);
                            groundTriangles.Add(point4);
                            groundTriangles.Add(sideCornerIndex1[index - 1]);
                        }
                        else
                        {
                            groundTriangles.Add(sideCornerIndex1[index]);
                            groundTriangles.Add(sideCornerIndex1[index - 1]);
                            groundTriangles.Add(point4);
                        }
                    }
                }

                //Grass triangles.
                //3            2
                //--------------|
                //--------------|
                //-----d4--------
                //-----/
                //---b7/-d5----
                //---/
                //--/-e8
                //-/---------
                //-
                //-
                //1

                List<int> sideUvGrassPoints = new List<int>();

                // Grass arc points are the ground arc points shifted by grassSlopeUv, walked from
                // the top end downward.
                int pointM = -1;
                for (int i = sideCornerIndex1.Length - 1; i >= 0; i--)
                {
                    Vector3 sideCornerPositionGrass = groundVertices[sideCornerIndex1[i]] + grassSlopeUv;

                    // Points above the grass bottom are kept with uv y = 1 - (depth below F /
                    // GrassSize); the first one below it is replaced by its crossing with the
                    // bottom line, stored as pointM, and the walk stops.
                    if (sideCornerPositionGrass.y > grassVertices[point5].y)
                    {
                        Vector3 intersection2 = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(grassVertices[pointF], grassVertices[point5], sideCornerPositionGrass, sideCornerPositionGrass + Vector3.right, out bool isIntersecting);
                        Check.IsTrue(isIntersecting, string.Empty);

                        float distance2 = Vector3.Distance(intersection2, sideCornerPositionGrass);
                        float uvY = 1f - (MathExt.Distance(sideCornerPositionGrass.y, grassVertices[pointF].y) / vParam.GrassSize);
                        
                        grassVertices.Add(sideCornerPositionGrass);
                        sideUvGrassPoints.Add(grassVertices.Count - 1);

                        grassNormals.Add(Vector3.Lerp(-Vector3.forward, -Vector3.right * (left ? 1f : -1f), distance2 / slopeOffset));

                        grassUv.Add(Vector2.up * uvY);
                    }
                    else
                    {
                        // The walk starts at the top arc point, so at this point no point has been
                        // kept yet and there is no previous vertex to clip against; this is
                        // reported as impossible.
                        if(i == sideCornerIndex1.Length - 1)
                        {
                            Check.Crash($"Impossible case, maybe grass size is 0 or less?");
                        }

                        Vector3 intersection2 = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(grassVertices[point5], grassVertices[point5] + Vector3.right, sideCornerPositionGrass, grassVertices[sideUvGrassPoints[sideUvGrassPoints.Count - 1]], out bool isIntersecting);
                        Check.IsTrue(isIntersecting, string.Empty);
                        
                        float distance2 = MathExt.Distance(intersection2.x, grassVertices[point5].x);
                        float uvY = 1f - (MathExt.Distance(intersection2.y, grassVertices[pointF].y) / vParam.GrassSize);
                        
                        grassVertices.Add(intersection2);
                        pointM = grassVertices.Count - 1;

                        grassNormals.Add(Vector3.Lerp(-Vector3.forward, -Vector3.right * (left ? 1f : -1f), distance2 / slopeOffset));

                        grassUv.Add(Vector2.up * uvY);
                        break;
                    }
                }

                // If the whole arc stays above the grass bottom, pointM is the bottom point moved
                // outward by slopeOffset.
                if (pointM == -1)
                {
                    grassVertices.Add(grassVertices[point5] - Vector3.right * slopeOffset * (left ? 1f : -1f));
                    pointM = grassVertices.Count - 1;
                    grassNormals.Add(-Vector3.right * (left? 1f : -1f));
                    grassUv.Add(Vector2.zero);
                }

                // Reversing restores bottom-to-top order, so the fan around point5 starts at
                // pointM and ends at F.
                sideUvGrassPoints.Reverse();
                for (int index = 0; index < sideUvGrassPoints.Count + 1; index++)
                {
                    if(index == 0)
                    {
                        if(left)
                        {
                            grassTriangles.Add(sideUvGrassPoints[index]);
                            grassTriangles.Add(point5);
                            grassTriangles.Add(pointM);
                        }
                        else
                        {
                            grassTriangles.Add(sideUvGrassPoints[index]);
                            grassTriangles.Add(pointM);
                            grassTriangles.Add(point5);
                        }
                    }
                    else if(index == sideUvGrassPoints.Count)
                    {
                        if (left)
                        {
                            grassTriangles.Add(sideUvGrassPoints[index - 1]);
                            grassTriangles.Add(pointF);
                            grassTriangles.Add(point5);
                        }
                        else
                        {
                            grassTriangles.Add(sideUvGrassPoints[index - 1]);
                            grassTriangles.Add(point5);
                            grassTriangles.Add(pointF);
                        }
                    }
                    else
                    {
                        if (left)
                        {
                            grassTriangles.Add(sideUvGrassPoints[index]);
                            grassTriangles.Add(point5);
                            grassTriangles.Add(sideUvGrassPoints[index - 1]);
                        }
                        else
                        {
                            grassTriangles.Add(sideUvGrassPoints[index]);
                            grassTriangles.Add(sideUvGrassPoints[index - 1]);
                            grassTriangles.Add(point5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a part of an island mesh part. It can be either a flat edge or a slope edge.
        /// 
        /// Must be used with true then false for bool left.
        /// </summary>
        /// <param name="pointC">The point C. Must be different than -1</param>
        /// <param name="pointD">The point D. Must be different than -1</param>
        /// <param name="pointCGrass">The point C for grass. Must be different than -1</param>
        /// <param name="pointDGrass">The point D for grass. Must be different than -1</param>
        /// <param name="left">The direction of the current part of the mesh. If left = false, it iss on the right.</param>
        private static void CreateIslandMeshFlat(List<Vector3> groundVertices, List<int> groundTriangles, List<Vector3> groundNormals, List<Vector3> grassVertices, List<int> grassTriangles, List<Vector3> grassNormals, List<Vector2> grassUv, List<Vector2> colliderVertices, int pointC, int pointD, int pointCGrass, int pointDGrass, EdgeData currentEdge, Dimensions d, TerrainVisualParameters vParam, bool left)
        {
            //Variables

            //-------------
            //|A          |
            //|B          |
            //|         - |
            //|        b\ |
            //|        e/ |
            //|         - |
            //|C          |
            //|D          |

            //Mesh
            //-------------
            //-------------
            //-------------
            //---e    c----
            //--/b\  /-----
            //-/   \/------
            //-b2  d2-------
            //-e2  ---------
            //-|   |--------
            //-B   C--------
            //-A   D--------
            //-------------

            groundVertices.Add(Vector3.right * (currentEdge.LocalPosition.x + (left ? 0f : currentEdge.RealSize.x)) + Vector3.up * currentEdge.LocalPosition.y);
            // A is the flat's end on this side at flat height; the left pass also adds it to the
            // collider path.
            int pointA = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            if (left)
            {
                colliderVertices.Add(groundVertices[pointA]);
            }

            // point2 is A dropped to y 0; with C and D, two triangles fill this half of the flat's
            // column down to the base.
            groundVertices.Add(new Vector2(groundVertices[pointA].x, 0));
            int point2 = groundVertices.Count - 1;
            groundNormals.Add(-Vector3.forward);

            if (left)
            {
                groundTriangles.Add(pointA);
                groundTriangles.Add(pointC);
                groundTriangles.Add(point2);

                groundTriangles.Add(pointC);
                groundTriangles.Add(pointD);
                groundTriangles.Add(point2);
            }
            else
            {
                groundTriangles.Add(pointC);
                groundTriangles.Add(pointA);
                groundTriangles.Add(pointD);

                groundTriangles.Add(pointA);
                groundTriangles.Add(point2);
                groundTriangles.Add(pointD);
            }
            
            //Grass

            //-|--|        |--|
            //-|  |        |  |
            //-A  C        C  A
            //-B  D        D  B
            //-b2 d2       d2 b2
            //--\b/---------\b/
            //---e  ---------e
            //-------------
            //-------------
            //-------------

            float grassUvHeight = vParam.GrassSize / Mathf.Tan(d.SlopeAngle * Mathf.Deg2Rad);
            // The grass top corner is A raised by GrassOffset.y and moved outward by
            // GrassOffset.x; the bottom is GrassSize lower and slanted outward by grassUvHeight,
            // the slope run for that drop. Example: 45° and GrassSize 0.5 put the bottom 0.5
            // further out and 0.5 lower.
            Vector3 pointAGrass = groundVertices[pointA] + Vector3.up * vParam.GrassOffset.y - Vector3.right * vParam.GrassOffset.x * (left? 1f : -1f);
            Vector3 pointBGrass = pointAGrass - Vector3.right * grassUvHeight * (left ? 1f : -1f) - Vector3.up * vParam.GrassSize;

            //Island smooth corner
            if (Mathf.Approximately(vParam.IslandCornerSize, 0f))
            {
                // Without rounding, the grass end is the quad AGrass, CGrass, DGrass, BGrass.
                grassVertices.Add(pointAGrass);

                int point4_ = grassVertices.Count - 1;
                grassNormals.Add(-Vector3.forward);
                grassUv.Add(Vector2.up);

                grassVertices.Add(pointBGrass);

                int point5_ = grassVertices.Count - 1;
                grassNormals.Add(-Vector3.forward);
                grassUv.Add(Vector2.zero);

                if (left)
                {
                    grassTriangles.Add(point4_);
                    grassTriangles.Add(pointCGrass);
                    grassTriangles.Add(point5_);

                    grassTriangles.Add(pointCGrass);
                    grassTriangles.Add(pointDGrass);
                    grassTriangles.Add(point5_);
                }
                else
                {
                    grassTriangles.Add(pointCGrass);
                    grassTriangles.Add(point4_);
                    grassTriangles.Add(pointDGrass);

                    grassTriangles.Add(point4_);
                    grassTriangles.Add(point5_);
                    grassTriangles.Add(pointDGrass);
                }
            }
            else
            {
                //Calculate corner positions
                Vector3 directionB = pointBGrass - pointAGrass;
                // A fillet between the grass top line (toward C) and the slanted end (toward B),
                // built as for the slope corner: perpendicular offsets, a centre where the shifted
                // lines cross, and a contact point on each line.
                Vector3 directionC = grassVertices[pointCGrass] - pointAGrass;

                Vector3 offsetB = (Vector3)(Vector2.Perpendicular(-directionB * (left ? 1f : -1f)).normalized * vParam.IslandCornerSize);
                Vector3 offsetC = (Vector3)(Vector2.Perpendicular(directionC * (left ? 1f : -1f)).normalized * vParam.IslandCornerSize);

                Vector3 cornerCenter = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(pointAGrass - offsetB, pointBGrass - offsetB, pointAGrass - offsetC, grassVertices[pointCGrass] - offsetC, out bool isIntersecting1);
                Check.IsTrue(isIntersecting1, string.Empty);

                Vector3 cornerB = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(pointAGrass, pointBGrass, cornerCenter, cornerCenter + offsetB, out bool isIntersecting2);
                Check.IsTrue(isIntersecting2, string.Empty);

                Vector3 cornerC = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(pointAGrass, grassVertices[pointCGrass], cornerCenter, cornerCenter + offsetC, out bool isIntersecting3);
                Check.IsTrue(isIntersecting3, string.Empty);

                Vector3 directionCornerB = cornerB - cornerCenter;
                Vector3 directionCornerC = cornerC - cornerCenter;

                //Calculate
                List<int> sideCornerIndex2 = new List<int>();

                // The arc starts at the contact on the top line, with uv y 1, and moves toward the
                // slanted end.
                grassVertices.Add(cornerC);
                sideCornerIndex2.Add(grassVertices.Count - 1);
                grassNormals.Add(-Vector3.forward);
                grassUv.Add(Vector2.up);

                int pointM = -1;
                for (int i = 0; i < vParam.IslandCornerIteration + 1; i++)
                {
                    float relativeTimeIslandCorner = 1f / (vParam.IslandCornerIteration + 1) * (i + 1 /*Add direction*/);

                    Vector3 point = cornerCenter + Vector3.Lerp(directionCornerC, directionCornerB, relativeTimeIslandCorner).normalized * vParam.IslandCornerSize;

                    // Arc points above the grass bottom are kept; the first one below it is
                    // clipped to the bottom line through D, stored as pointM, and the loop stops.
                    if (point.y > pointBGrass.y)
                    {
                        float uvY = 1f - MathExt.Distance(point.y, pointAGrass.y) / vParam.GrassSize;

                        grassVertices.Add(point);
                        sideCornerIndex2.Add(grassVertices.Count - 1);

                        grassNormals.Add(-Vector3.forward);

                        grassUv.Add(Vector2.up * uvY);
                    }
                    else
                    {
                        Vector3 intersection2 = (Vector3)Vector2Ext.GetIntersectionPointCoordinates(grassVertices[pointDGrass], grassVertices[pointDGrass] + Vector3.right, point, grassVertices[sideCornerIndex2[sideCornerIndex2.Count - 1]], out bool isIntersecting);
                        Check.IsTrue(isIntersecting, string.Empty);
                        
                        float uvY = 1f - MathExt.Distance(intersection2.y, pointAGrass.y) / vParam.GrassSize;
                        
                        grassVertices.Add(intersection2);
                        pointM = grassVertices.Count - 1;
                        
                        grassNormals.Add(-Vector3.forward);
                        grassUv.Add(Vector2.up * uvY);
                        break;
                    }
                }

                // If the arc never reaches the bottom, the bottom corner BGrass closes the
                // outline.
                if (pointM == -1)
                {
                    grassVertices.Add(pointBGrass);

                    pointM = grassVertices.Count - 1;
                    grassNormals.Add(-Vector3.forward);
                    grassUv.Add(Vector2.zero);
                }

                // A fan around the grass bottom centre D joins C, each arc point and pointM.
                for (int i = 0; i < sideCornerIndex2.Count + 1; i++)
                {
                    if (i == 0)
                    {
                        if (left)
                        {
                            grassTriangles.Add(sideCornerIndex2[i]);
                            grassTriangles.Add(pointCGrass);
                            grassTriangles.Add(pointDGrass);
                        }
                        else
                        {
                            grassTriangles.Add(sideCornerIndex2[i]);
                            grassTriangles.Add(pointDGrass);
                            grassTriangles.Add(pointCGrass);
                        }
                    }
                    else if (i == sideCornerIndex2.Count)
                    {
                        if (left)
                        {
                            grassTriangles.Add(sideCornerIndex2[i - 1]);
                            grassTriangles.Add(pointDGrass);
                            grassTriangles.Add(pointM);
                        }
                        else
                        {
                            grassTriangles.Add(sideCornerIndex2[i - 1]);
                            grassTriangles.Add(pointM);
                            grassTriangles.Add(pointDGrass);
                        }
                    }
                    else
                    {
                        if (left)
                        {
                            grassTriangles.Add(sideCornerIndex2[i]);
                            grassTriangles.Add(sideCornerIndex2[i - 1]);
                            grassTriangles.Add(pointDGrass);
                        }
                        else
                        {
                            grassTriangles.Add(sideCornerIndex2[i]);
                            grassTriangles.Add(pointDGrass);
                            grassTriangles.Add(sideCornerIndex2[i - 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a sea mesh and colliders at the bottom of the screen.
        /// </summary>
        private static void CreateSeaMesh(TerrainData terrainData, TerrainMaterials materials, TerrainVisualParameters visualParameters, Transform meshesParent)
        {
            #region Variables and checks
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            #endregion


            #region Mesh
            //Variables
            //---------
            float boundsMinX = terrainData.LocalPosition - SeaMargin;
            // Segments cover the terrain width plus SeaMargin on both sides, rounded up. Example:
            // LocalPosition -5 and width 30 give a span of 70 starting at -25; 70 / 0.12 = 583.3,
            // so 584 segments and a sea 70.08 wide.
            int seaSegmentsNumber = Mathf.CeilToInt((terrainData.LocalPosition + terrainData.Size.x + SeaMargin - boundsMinX) / SeaSegmentLength);

            //Create mesh
            vertices.Add(new Vector2(boundsMinX, 0));
            // Uv depends only on the row: the top row is (0, 0) and the bottom row (1, 1) /
            // SeaUvScale, with no variation along x.
            uv.Add(Vector2.zero);

            vertices.Add(new Vector2(vertices[0].x, -SeaHeight));
            uv.Add(Vector2.one / visualParameters.SeaUvScale);

            for (int i = 0; i < seaSegmentsNumber; i++)
            {
                // Top vertices are inserted in front of the bottom row, so the final layout is the
                // top row at 0..N followed by the bottom row at N+1..2N+1.
                vertices.Insert(i + 1, new Vector2(vertices[i].x + SeaSegmentLength, 0));
                uv.Insert(i + 1, Vector2.zero);

                vertices.Add(new Vector2(vertices[i + 1].x, -SeaHeight));
                uv.Add(Vector2.one / visualParameters.SeaUvScale);

                // Indices refer to that final layout, where top i is i and bottom i is N+1+i. Each
                // column gets the triangles (top i, top i+1, bottom i) and (top i+1, bottom i+1,
                // bottom i).
                triangles.Add(i);
                triangles.Add(i + 1);
                triangles.Add(i + 1 + seaSegmentsNumber);
                triangles.Add(i + 1);
                triangles.Add(i + 2 + seaSegmentsNumber);
                triangles.Add(i + 1 + seaSegmentsNumber);
            }

            List<Vector3> Normals = new List<Vector3>();
            for (int i = 0; i < vertices.Count; i++)
            {
                Normals.Add(Vector3.back);
            }

            List<Color> Colors = new List<Color>();
            for (int i = 0; i < vertices.Count; i++)
            {
                Colors.Add(Color.blue);
            }

            Mesh mesh = new Mesh
            {
                vertices = vertices.ToArray(),
                triangles = triangles.ToArray(),
                uv = uv.ToArray(),
                normals = Normals.ToArray(),
                colors = Colors.ToArray()
            };

            // The sea object is found and reused across calls; its mesh and settings are replaced
            // each time.
            Transform parent = GetOrCreateChild("Sea", meshesParent);
            parent.localPosition = -Vector3.forward * SeaSorting;
            parent.gameObject.layer = 4;
            MeshFilter meshFilter = parent.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = parent.gameObject.AddComponent<MeshFilter>();
            }
            meshFilter.mesh = mesh;
            MeshRenderer meshRenderer = parent.GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                meshRenderer = parent.gameObject.AddComponent<MeshRenderer>();
            }
            meshRenderer.material = materials.SeaMaterial;
            #endregion //Mesh

            #region Collider
            Sea sea = parent.GetComponent<Sea>();
            if (sea == null)
            {
                sea = parent.gameObject.AddComponent<Sea>();
            }
            // The Sea component receives the new mesh together with its segment count and length.
            sea.Initialisation(mesh, seaSegmentsNumber, SeaSegmentLength);

            //Draw collider
            BoxCollider2D collider = parent.GetComponent<BoxCollider2D>();
            if (collider == null)
            {
                collider = parent.gameObject.AddComponent<BoxCollider2D>();
            }
            // The first vertex is the top-left corner and the last the bottom-right, so the box
            // spans the whole sea. With the example above: offset (-25 + 35.04, -10) = (10.04,
            // -10) and size (70.08, 20).
            Vector2 point0 = vertices[0];
            Vector2 vectorEnd = (Vector2)vertices[vertices.Count - 1] - point0;
            collider.size = new Vector2(vectorEnd.x, -vectorEnd.y);
            collider.offset = point0 + vectorEnd / 2f;
            collider.isTrigger = true;
            // Trigger plus usedByEffector lets the buoyancy effector act on bodies inside the box.
            collider.usedByEffector = true;
            
            //Add buoyancy effector
            BuoyancyEffector2D buoyancyEffector2D = parent.GetComponent<BuoyancyEffector2D>();
            if (buoyancyEffector2D == null)
            {
                buoyancyEffector2D = parent.gameObject.AddComponent<BuoyancyEffector2D>();
            }
            buoyancyEffector2D.density = WaterDensity;
            #endregion //Collider
        }

        #region Utilities
        /// <summary>
        /// Creates a child and returns its transform.<br />
        /// Shortcut to add hide flags and set parent without changing its local position, rotation and scale.
        /// </summary>
        private static Transform CreateChild(string childName, Transform parent)
        {
            Transform result = new GameObject(childName).transform;
            // Generated objects are left out of saved scenes and builds, so they have to be
            // generated again after loading.
            result.gameObject.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
            // worldPositionStays false keeps the new object at the parent's local origin.
            result.SetParent(parent, false);

            return result;
        }

        /// <summary>
        /// Gets the child or create it if it doesn't exist.
        /// </summary>
        private static Transform GetOrCreateChild(string childName, Transform parent)
        {
            // Find with a plain name looks only among direct children; a match is reused as it is.
            Transform result = parent.Find(childName);
            if (result == null)
            {
                result = CreateChild(childName, parent);
            }

            return result;
        }
        #endregion //Utilities


        #region Editor
        /// <summary>
        /// This method is used to draw gizmos in the editor.
        /// </summary>
        public static void GizmosDrawTerrain(TerrainData terrainData, Transform terrainTransform)
        {
            //Check
            if (terrainData == null || terrainTransform == null || terrainData.ArchipelagoPlayers == null)
            {
                // Nothing is drawn until Generate has produced data with a player archipelago.
                return;
            }

            GizmosDrawArchipelago(terrainData.ArchipelagoPlayers, terrainData.Dimensions, terrainData.LocalPosition, terrainTransform);
            GizmosDrawArchipelago(terrainData.ArchipelagoEnemies, terrainData.Dimensions, terrainData.LocalPosition, terrainTransform);

            for (int i = 0; i < terrainData.FishPositions.Length; i++)
            {
                // Fish positions are drawn as stored, as 0.25-radius wire spheres.
                Gizmos.DrawWireSphere(terrainData.FishPositions[i], 0.25f);
            }
        }

        /// <summary>
        /// The spot counter starts at 0 for each archipelago and is shared by its islands and
        /// platforms, so labels number every island flat first, then the platforms.
        /// </summary>
        private static void GizmosDrawArchipelago(ArchipelagoData archipelagoData, Dimensions d, float parentPosition, Transform terrainTransform)
        {
            int spotsNumber = 0;
            for (int i = 0; i < archipelagoData.IslandData.Length; i++)
            {
                GizmosDrawIsland(archipelagoData.IslandData[i], d, parentPosition + archipelagoData.LocalPosition, terrainTransform, ref spotsNumber);
            }

            for (int i = 0; i < archipelagoData.PlatformData.Length; i++)
            {
                GizmosDrawPlatform(archipelagoData.PlatformData[i], d, parentPosition + archipelagoData.LocalPosition, terrainTransform, ref spotsNumber);
            }
        }

        private static void GizmosDrawIsland(IslandData islandData, Dimensions d, float parentPosition, Transform terrainTransform, ref int spotsNumber)
        {
            // Starts at -1 so the first up step lifts the level to 0; up steps raise before
            // drawing and down steps draw then lower, matching how edge levels are stored.
            // Example: U F D draws the up slope from 0 to h, the flat line at h and the down slope
            // from h to 0.
            int calculatedHeight = -1;
            float calculatedWidth = 0f;
            for (int i = 0; i < islandData.EdgeData.Length; i++)
            {
                float width = (islandData.EdgeData[i].IsSlope ? d.SlopeWidth : d.FlatWidth);

                Gizmos.color = Color.white;

                for (int j = 0; j < islandData.EdgeData[i].Length; j++)
                {
                    // Cells are placed by adding up widths rather than reading edge offsets, with
                    // one gizmo per cell.
                    Vector3 pos = terrainTransform.position + Vector3.right * (parentPosition + islandData.LocalPosition + calculatedWidth + (width / 2f));
                    calculatedWidth += width;

                    if (islandData.EdgeData[i].SlopeType == SlopeType.SlopeUp)
                    {
                        calculatedHeight++;
                        GizmosDrawSlope(pos + Vector3.up * (calculatedHeight * d.SlopeHeight + d.SlopeHeight / 2f) - Vector3.forward * MeshMargin, new Vector2(width, d.SlopeHeight), true);
                    }
                    else if (islandData.EdgeData[i].SlopeType == SlopeType.SlopeDown)
                    {
                        GizmosDrawSlope(pos + Vector3.up * (calculatedHeight * d.SlopeHeight + d.SlopeHeight / 2f) - Vector3.forward * MeshMargin, new Vector2(width, d.SlopeHeight), false);
                        calculatedHeight--;
                    }
                    else
                    {
                        GizmosDrawFlat(pos + Vector3.up * (calculatedHeight * d.SlopeHeight + d.SlopeHeight / 2f) - Vector3.forward * MeshMargin, new Vector2(width, d.SlopeHeight));
                    }
                }

                // Each flat run gets one numbered label at its midpoint and surface height.
                if (islandData.EdgeData[i].SlopeType == SlopeType.Flat)
                {
                    Vector3 pos = terrainTransform.position + Vector3.right * (parentPosition + islandData.LocalPosition + islandData.EdgeData[i].LocalPosition.x + islandData.EdgeData[i].RealSize.x * 0.5f) + Vector3.up * islandData.EdgeData[i].LocalPosition.y;

                    Gizmos.color = Color.black;
                    GizmosExt.DrawText($"Spot {spotsNumber}", pos);
                    spotsNumber++;
                }
            }
        }

        private static void GizmosDrawPlatform(PlatformData platformData, Dimensions d, float parentPosition, Transform terrainTransform, ref int spotsNumber)
        {
            Gizmos.color = Color.white;

            // startPos is the platform's left end at mid-thickness; each cell draws lines at the
            // top (Height) and one thickness below it, with end ticks at the first and last cell.
            Vector3 startPos = terrainTransform.position + Vector3.right * (parentPosition + platformData.LocalPosition) + Vector3.up * (platformData.Height - d.PlatformThickness / 2f) - Vector3.forward * MeshMargin;
            for (int i = 0; i < platformData.Length; i++)
            {
                Vector3 pos = startPos + Vector3.right * (i * d.FlatWidth + d.FlatWidth / 2f);

                GizmosDrawFlat(pos, new Vector2(d.FlatWidth, d.PlatformThickness));
                GizmosDrawFlat(pos - Vector3.up * d.PlatformThickness, new Vector2(d.FlatWidth, d.PlatformThickness));
                if (i == 0)
                {
                    Vector3 pos2 = pos + Vector3.up * d.PlatformThickness * 0.5f - Vector3.right * d.FlatWidth * 0.5f;

                    GizmosDrawLine(pos2, pos2 - Vector3.up * d.PlatformThickness);
                }
                else if (i == platformData.Length - 1)
                {
                    Vector3 pos2 = pos + Vector3.up * d.PlatformThickness * 0.5f + Vector3.right * d.FlatWidth * 0.5f;
                    GizmosDrawLine(pos2, pos2 - Vector3.up * d.PlatformThickness);
                }
            }

            Vector3 middlePos = startPos + Vector3.right * platformData.Size.x / 2f;
            Gizmos.color = Color.black;
            GizmosExt.DrawText($"Spot {spotsNumber}", middlePos + Vector3.up * d.PlatformThickness / 2f);
            spotsNumber++;
        }

        private static void GizmosDrawFlat(Vector3 center, Vector2 size)
        {
            // Draws only the top edge of the box given by center and size.
            Vector3 pointA = Vector3.right * (center.x - size.x / 2f) + Vector3.up * (center.y + size.y / 2f) + Vector3.forward * center.z;
            Vector3 pointB = pointA + Vector3.right * size.x;

            GizmosDrawLine(pointA, pointB);
        }

        private static void GizmosDrawSlope(Vector3 center, Vector2 size, bool sideRight)
        {
            // sideRight draws a rising line from bottom-left to top-right; otherwise a falling one
            // from top-left to bottom-right.
            Vector3 pointA = Vector3.right * (center.x - size.x / 2f) + Vector3.up * (center.y - size.y / 2f) + Vector3.forward * center.z;
            Vector3 pointB = pointA + Vector3.right * size.x;

            Vector3 point = (sideRight ? pointB : pointA) + Vector3.up * size.y;

            GizmosDrawLine(sideRight ? pointA : pointB, point);
        }

        private static void GizmosDrawLine(Vector3 pointA, Vector3 pointB)
        {
            // Both endpoints are marked with 0.05-radius wire spheres.
            const float radius = 0.05f;

            Gizmos.DrawLine(pointA, pointB);
            Gizmos.DrawWireSphere(pointA, radius);
            Gizmos.DrawWireSphere(pointB, radius);
        }
        #endregion //Editor
    }
}
