// Own types that the fields of the first commit name and no file holds. Nothing reads or writes a
// member of them, so they carry none.

public class Slot2 { }

public class Placement { }

public class Anchor { }

public class Options { }

public class Journal { }

public class Archive { }

public class Tracker { }

public class Record { }

public class RecordList { }

public class ItemCollection { }

public class ArchiveItem { }

public class Item { }

public class LicenseState { }

public class SizeInfo { }

public class ProfileData { }

public class CatalogItem { }

public class ServerInfo { }

public class Attachment { }

public class Workspace { }
