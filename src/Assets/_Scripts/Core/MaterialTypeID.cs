public enum MaterialTypeID
{
	InstancedMaterial,
}
