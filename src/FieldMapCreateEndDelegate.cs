/// <summary>
/// FieldMapObjectCreator の生成終了通知.
/// </summary>
public delegate void FieldMapCreateEndDelegate(FieldMapCreateRequest _request);
