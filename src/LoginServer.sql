-- The login server's users: one row per registered id; idx is the user's DB_IDX.
CREATE TABLE IF NOT EXISTS users
(
    idx INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    id VARCHAR(64) NOT NULL UNIQUE,
    pwd VARCHAR(64) NOT NULL
);
