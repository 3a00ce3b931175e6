// Stand-in for the native MDL enum DgnCacheSections (MicroStation native API): the sections of a model's element cache
// that dgnCache_isFilled asks about.
public enum DgnCacheSections
{
    DGNCACHE_SECTION_NONE = 0,
    DGNCACHE_SECTION_CONTROL_ELMS = 1,
    DGNCACHE_SECTION_GRAPHIC_ELMS = 2,
    DGNCACHE_SECTION_DICTIONARY = 4,
}
