/*
 * Names one pipe type choice by id and name.
 */
namespace Galrinor.BoreAssist.Dtos
{
    public class PipeTypeDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
