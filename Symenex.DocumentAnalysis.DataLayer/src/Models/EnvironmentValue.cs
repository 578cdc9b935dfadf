/*
 * Entity storing a CustomerId with creation and modification timestamps, and no navigation
 * properties.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    public class EnvironmentValue
    {
        public int Id { get; set; }
        public string CustomerId { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    }
}
