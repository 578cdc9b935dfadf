/*
 * Entity Framework 6 database context for the document analysis store. Its constructor passes
 * "name=DocumentAnalysisEntities", so a connection string of that name must exist in the
 * application's configuration. Each DbSet property exposes one entity set for querying and change
 * tracking. The two methods call stored procedures through function imports and return their rows
 * as typed result objects.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public class DocumentAnalysisEntities : DbContext
    {
        public DocumentAnalysisEntities()
            : base("name=DocumentAnalysisEntities")
        {
        }
    
        /// <summary>
        /// Entity Framework calls this only when it builds a model from the classes (Code First);
        /// throwing here stops that path, so the context works only with a connection string that
        /// carries designer mapping metadata.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// DbContext fills these settable DbSet properties when it is constructed; they are virtual
        /// so a test double can override them.
        /// </summary>
        public virtual DbSet<Category> Categories { get; set; }
        public virtual DbSet<DefinedTermDescriptionGroup> DefinedTermDescriptionGroups { get; set; }
        public virtual DbSet<DefinedTermFormatValue> DefinedTermFormatValues { get; set; }
        public virtual DbSet<Graphic> Graphics { get; set; }
        public virtual DbSet<Group> Groups { get; set; }
        public virtual DbSet<GroupRisk> GroupRisks { get; set; }
        public virtual DbSet<MicroEngine> MicroEngines { get; set; }
        public virtual DbSet<ResourceType> ResourceTypes { get; set; }
        public virtual DbSet<RiskObjectToCount> RiskObjectToCounts { get; set; }
        public virtual DbSet<RiskType> RiskTypes { get; set; }
        public virtual DbSet<Sort> Sorts { get; set; }
        public virtual DbSet<Tile_Group> Tile_Group { get; set; }
        public virtual DbSet<TileCollection_Tile> TileCollection_Tile { get; set; }
        public virtual DbSet<TileCollection> TileCollections { get; set; }
        public virtual DbSet<TileSetting> TileSettings { get; set; }
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<EnvironmentValue> EnvironmentValues { get; set; }
        public virtual DbSet<VersionHistory> VersionHistories { get; set; }
        public virtual DbSet<EXE_MAPS> EXE_MAPS { get; set; }
        public virtual DbSet<Firm> Firms { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<Resource> Resources { get; set; }
        public virtual DbSet<DefinedTermFormat> DefinedTermFormats { get; set; }
        public virtual DbSet<MasterList> MasterLists { get; set; }
        public virtual DbSet<MasterListValue> MasterListValues { get; set; }
        public virtual DbSet<Tile> Tiles { get; set; }
        public virtual DbSet<PhraseGroupList> PhraseGroupLists { get; set; }
        public virtual DbSet<PhraseGroup> PhraseGroups { get; set; }
        public virtual DbSet<PhraseValue> PhraseValues { get; set; }
    
        /// <summary>
        /// Runs the sp_EXE_MAPS stored procedure for one tile set. A null tileSetId is still
        /// passed, as a string-typed parameter with no value, so the procedure receives a database
        /// null instead of the parameter being dropped.
        /// </summary>
        public virtual ObjectResult<sp_EXE_MAPS_Result> sp_EXE_MAPS(string tileSetId)
        {
            var tileSetIdParameter = tileSetId != null ?
                new ObjectParameter("tileSetId", tileSetId) :
                new ObjectParameter("tileSetId", typeof(string));
    
            // The ObjectResult streams rows from the database and can be enumerated only once;
            // copy it to a list if it must be read twice.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<sp_EXE_MAPS_Result>("sp_EXE_MAPS", tileSetIdParameter);
        }
    
        /// <summary>
        /// Same null handling and single-pass result as sp_EXE_MAPS, but the rows are shaped as
        /// sp_TILES_Result.
        /// </summary>
        public virtual ObjectResult<sp_TILES_Result> sp_TILES(string tileSetId)
        {
            var tileSetIdParameter = tileSetId != null ?
                new ObjectParameter("tileSetId", tileSetId) :
                new ObjectParameter("tileSetId", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<sp_TILES_Result>("sp_TILES", tileSetIdParameter);
        }
    }
}
