// Stand-in for the native enum TemplateCheckType (MicroStation standards checker API): what a template check iterator
// walks.
public enum TemplateCheckType
{
    Templates,
    Elements,
    SessionInstances,
}
