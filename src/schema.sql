-- The local database, created by Program.CreateDatabase when it holds no tables.
-- Flags are BOOLEAN so that they read back as bool; timestamps are TEXT in
-- invariant "yyyy-MM-dd HH:mm:ss.fff".

CREATE TABLE Settings (
    save_schedule_after INTEGER NOT NULL DEFAULT 0,
    auto_save_schedule BOOLEAN NOT NULL DEFAULT 0,
    auto_clear_log BOOLEAN NOT NULL DEFAULT 0,
    branch_id INTEGER,
    branch_name TEXT,
    auth_token TEXT
);

-- UpdateSetting only updates, so the one row is there from the start.
INSERT INTO Settings DEFAULT VALUES;

CREATE TABLE Machines (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    ip TEXT,
    port INTEGER,
    machine_type TEXT,
    punches_fetched_at TEXT,
    punches_cleared_at TEXT,
    created_at TEXT,
    updated_at TEXT
);

CREATE TABLE People (
    biometric_id INTEGER,
    name TEXT,
    identifiable_type TEXT,
    identifiable_id INTEGER
);

CREATE TABLE Punches (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    biometric_id INTEGER,
    punched_at TEXT,
    punch_type TEXT,
    is_valid_punch BOOLEAN,
    is_synchronized BOOLEAN NOT NULL DEFAULT 0,
    synchronized_at TEXT,
    created_at TEXT,
    updated_at TEXT
);

CREATE TABLE Schedules (
    id INTEGER,
    schedulable_type TEXT,
    schedulable_id INTEGER,
    schedule_name TEXT,
    schedule_date TEXT,
    start_time TEXT,
    end_time TEXT,
    is_marked BOOLEAN,
    is_cancelled BOOLEAN,
    status TEXT
);

-- id is the student's id, so it repeats across schedules.
CREATE TABLE schedule_students (
    id INTEGER,
    biometric_id INTEGER,
    schedule_id INTEGER,
    is_present BOOLEAN,
    exam_results_id INTEGER,
    on_leave BOOLEAN,
    remark TEXT
);
