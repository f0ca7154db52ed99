/*
 * Maps each ArtifactKind to an lfloat and adds no members of its own.
 */
using System.Collections.Generic;

public class ArtifactsDropConfig : Dictionary<ArtifactKind, lfloat>
{
}
