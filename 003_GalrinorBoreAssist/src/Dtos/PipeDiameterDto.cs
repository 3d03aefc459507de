/*
 * Names one pipe diameter choice by id and name.
 */
namespace Galrinor.BoreAssist.Dtos
{
    public class PipeDiameterDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
